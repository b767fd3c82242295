// Stand-in for LogoFX.Core's RangeObservableCollection (the LogoFX library is not served); callers only Add and Remove.
using System.Collections.ObjectModel;

namespace LogoFX.Core
{
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
    }
}
