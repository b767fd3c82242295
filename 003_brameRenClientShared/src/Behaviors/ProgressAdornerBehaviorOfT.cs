using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using brameRen.Client.Shared.Controls;

namespace brameRen.Client.Shared.Behaviors
{
    /// <summary>
    /// Puts a <typeparamref name="TAdorner"/> bound to this behavior's progress values on the
    /// element's adorner layer while the element is loaded.
    /// </summary>
    public abstract class ProgressAdornerBehavior<TAdorner> : ProgressAdornerBehavior
        where TAdorner : ProgressAdorner
    {
        private TAdorner _adorner;
        private AdornerLayer _layer;

        protected override void Update()
        {
            if (_adorner != null || (_layer = AdornerLayer.GetAdornerLayer(AssociatedObject)) == null)
            {
                return;
            }

            _adorner = (TAdorner)Activator.CreateInstance(typeof(TAdorner), AssociatedObject);
            // The behavior's properties are the adorner's own (AddOwner), so each binds to itself.
            foreach (var property in new[] { IsIndeterminateProperty, ValueProperty, MinimumProperty, MaximumProperty, StrokeThicknessProperty, ForegroundhProperty, BackgroundhProperty })
            {
                BindingOperations.SetBinding(_adorner, property, new Binding { Source = this, Path = new PropertyPath(property) });
            }
            _layer.Add(_adorner);
        }

        protected override void Release()
        {
            if (_adorner == null)
            {
                return;
            }

            // The layer is the one it was added to: an unloaded element no longer finds it.
            _layer.Remove(_adorner);
            BindingOperations.ClearAllBindings(_adorner);
            _adorner = null;
        }
    }
}
