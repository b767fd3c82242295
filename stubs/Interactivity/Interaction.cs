// Stand-in for System.Windows.Interactivity's Interaction.Behaviors attached collection: behaviors
// added to an element's collection are attached to it, removed ones are detached.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        // Registered under another name, so XAML goes through GetBehaviors and adds to the collection.
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "BehaviorCollection", typeof(BehaviorCollection), typeof(Interaction),
            new PropertyMetadata(null, OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A change inside the collection (a behavior's property) reports the same collection.
            if (ReferenceEquals(e.OldValue, e.NewValue))
            {
                return;
            }
            (e.OldValue as BehaviorCollection)?.Detach();
            (e.NewValue as BehaviorCollection)?.Attach(d);
        }
    }

    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly List<Behavior> _attached = new List<Behavior>();
        private DependencyObject _owner;

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) => Sync();
        }

        internal void Attach(DependencyObject owner)
        {
            _owner = owner;
            Sync();
        }

        internal void Detach()
        {
            _owner = null;
            Sync();
        }

        // Detaches behaviors that left the collection (or all, without owner) and attaches new ones.
        private void Sync()
        {
            foreach (Behavior behavior in _attached.Where(b => _owner == null || !Contains(b)).ToList())
            {
                behavior.Detach();
                _attached.Remove(behavior);
            }
            if (_owner == null)
            {
                return;
            }
            foreach (Behavior behavior in this.Where(b => !_attached.Contains(b)).ToList())
            {
                behavior.Attach(_owner);
                _attached.Add(behavior);
            }
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }
}
