/*
 * One auto-exposure entry, with change notification and disposal: a name and active flag, the
 * allowed range, the current value and an auxiliary property.
 */
using brameRen.Common.Core;
using brameRen.Common.Utils;
using System;
using System.ComponentModel;

namespace brameRen.Common.Capturing
{
    public interface IAutoExposureProperty : INotifyPropertyChanged
                                           , IDisposable
    {
        string Name { get; }
        bool IsActive { get; }
        IRangedValue<ICameraValuePropertyEnumerable> Range { get; }
        ICameraValuePropertyEnumerable Current { get; }
        ICameraValuePropertyEnumerable AuxProperty { get; }
    }
}
