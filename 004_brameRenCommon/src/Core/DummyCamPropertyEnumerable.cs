/*
 * A typed dummy camera enumerable whose getter-only Current hides the base class's Current.
 */
using P1.CaptureCore;

namespace brameRen.Common.Core
{
    internal partial class DummyCamPropertyEnumerable<T> : DummyCamPropertyEnumerable, ICameraEnumPropertyEnumerable<T>
    {
        public new T Current { get; }
    }
}
