// Stand-in for LogoFX's model contract ICloneable<T> (the LogoFX library is not served).
namespace LogoFX.Client.Mvvm.Model.Contracts
{
    public interface ICloneable<out T>
    {
        T Clone();
    }
}
