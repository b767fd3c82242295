// Stand-in for LogoFX.Client.Mvvm.ViewModel's WrappingCollection: wraps the items of source collections
// through FactoryMethod and follows the sources' changes. Changes are posted to the UI thread through
// Caliburn's platform provider (so a handler attached right after AddSource still sees the first items
// arrive); with the default provider (no UI) they apply at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Caliburn.Micro;

namespace LogoFX.Client.Mvvm.ViewModel
{
    public class WrappingCollection : ObservableCollection<object>, IDisposable
    {
        private sealed class Source
        {
            public IEnumerable Items;
            public NotifyCollectionChangedEventHandler Handler;
            public readonly List<object> Models = new List<object>();
        }

        private readonly List<Source> _sources = new List<Source>();
        private int _version;

        public Func<object, object> FactoryMethod { get; set; }

        public void AddSource(IEnumerable source)
        {
            if (source == null) return;
            var version = _version;
            Post(() =>
            {
                if (version != _version) return;
                var entry = new Source { Items = source };
                _sources.Add(entry);
                if (source is INotifyCollectionChanged notifier)
                {
                    entry.Handler = (s, e) => Post(() => Sync(entry));
                    notifier.CollectionChanged += entry.Handler;
                }
                Sync(entry);
            });
        }

        public void ClearSources()
        {
            _version++;
            foreach (var source in _sources)
                if (source.Handler != null) ((INotifyCollectionChanged)source.Items).CollectionChanged -= source.Handler;
            _sources.Clear();
            Clear();
        }

        public void Dispose() => ClearSources();

        // Brings the wrappers of one source in line with its current items: removed models go, new ones are wrapped.
        private void Sync(Source source)
        {
            if (!_sources.Contains(source)) return;
            List<object> now = null;
            for (var tries = 0; now == null; tries++)
            {
                try { now = source.Items.Cast<object>().ToList(); }
                catch (InvalidOperationException) when (tries < 3) { } // the source changed while being read
            }
            var offset = _sources.TakeWhile(s => s != source).Sum(s => s.Models.Count);
            for (var i = source.Models.Count - 1; i >= 0; i--)
            {
                if (now.Contains(source.Models[i])) continue;
                source.Models.RemoveAt(i);
                RemoveAt(offset + i);
            }
            foreach (var model in now.Where(m => !source.Models.Contains(m)))
            {
                source.Models.Add(model);
                Insert(offset + source.Models.Count - 1, FactoryMethod != null ? FactoryMethod(model) : model);
            }
        }

        private static void Post(Action action) => PlatformProvider.Current.BeginOnUIThread(action);

        // A wrapping collection that also keeps a selection.
        public class WithSelection : WrappingCollection
        {
        }
    }
}
