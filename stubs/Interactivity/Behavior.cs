// Stand-in for System.Windows.Interactivity's behavior base: a Freezable, so bindings set on a
// behavior get the DataContext of the element it is attached to.

namespace System.Windows.Interactivity
{
    public abstract class Behavior : Freezable
    {
        private DependencyObject _associatedObject;

        internal abstract Type AssociatedType { get; }

        protected DependencyObject AssociatedObjectCore => _associatedObject;

        internal void Attach(DependencyObject associatedObject)
        {
            if (_associatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to an element.");
            }
            if (!AssociatedType.IsInstanceOfType(associatedObject))
            {
                throw new InvalidOperationException($"{GetType().Name} can only be attached to a {AssociatedType.Name}.");
            }
            _associatedObject = associatedObject;
            OnAttached();
        }

        internal void Detach()
        {
            if (_associatedObject == null)
            {
                return;
            }
            OnDetaching();
            _associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        internal override Type AssociatedType => typeof(T);

        protected T AssociatedObject => (T)AssociatedObjectCore;
    }
}
