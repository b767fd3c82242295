/*
 * Declares a covariant min and max pair, and a covariant accessor that runs actions or functions
 * against a held object.
 */
using System;

namespace brameRen.Common.Utils
{
    public interface IRangedValue<out T>
    {
        T Min { get; }
        T Max { get; }
    }

    /// <summary>
    /// out TObject is allowed here because TObject appears only as the input of Action and Func,
    /// whose parameters are contravariant.
    /// </summary>
    public interface ISyncAccess<out TObject>
    {
        void PerformAsync(Action<TObject> action);
        TResult Invoke<TResult>(Func<TObject, TResult> function);
    }
}
