/*
 * A settings value built from a writable native value and exposing it as IValueWrite;
 * disposeNative, true by default, is passed to the base.
 */
using P1.CaptureCore;

namespace brameRen.Common.Core
{
    public class MutableSettingsValue : SettingsValue
    {
        public MutableSettingsValue(IValueWrite native, bool disposeNative = true)
            : base(native, disposeNative)
        {
            // ignore
        }

        public IValueWrite MutableNativeValue => NativeValue as IValueWrite;
    }
}
