// Stand-in for LogoFX.Client.Mvvm.ViewModel(.Contracts, .Extensions): model-wrapping view model bases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using Caliburn.Micro;
using LogoFX.Client.Mvvm.Commanding;
using LogoFX.Client.Mvvm.ViewModel.Contracts;

namespace LogoFX.Client.Mvvm.ViewModel.Contracts
{
    public interface IModelWrapper
    {
        object Model { get; }
    }

    public interface IModelWrapper<out T> : IModelWrapper
    {
        new T Model { get; }
    }

    public interface IObjectViewModel : IModelWrapper
    {
    }

    public interface IObjectViewModel<out T> : IObjectViewModel, IModelWrapper<T>
    {
    }
}

namespace LogoFX.Client.Mvvm.ViewModel
{
    // Notifying view model with selection and per-property validation errors (INotifyDataErrorInfo).
    public class ViewModelBase : PropertyChangedBase, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        public bool HasErrors => _errors.Count > 0;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName) =>
            propertyName != null && _errors.TryGetValue(propertyName, out var list) ? list.ToArray() : new string[0];

        protected void AddErrorForProperty<TProperty>(Expression<Func<TProperty>> property, string error)
        {
            var name = ActionCommandBase.MemberName(property);
            if (!_errors.TryGetValue(name, out var list)) _errors[name] = list = new List<string>();
            if (list.Contains(error)) return;
            list.Add(error);
            OnErrorsChanged(name);
        }

        protected void ClearErrorFromProperty<TProperty>(Expression<Func<TProperty>> property)
        {
            var name = ActionCommandBase.MemberName(property);
            if (_errors.Remove(name)) OnErrorsChanged(name);
        }

        private void OnErrorsChanged(string name)
        {
            OnUIThread(() => ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(name)));
            NotifyOfPropertyChange(nameof(HasErrors));
        }
    }

    public class ObjectViewModel<T> : ViewModelBase, IObjectViewModel<T>
    {
        public ObjectViewModel(T model)
        {
            Model = model;
        }

        public T Model { get; }

        object IModelWrapper.Model => Model;
    }
}

namespace LogoFX.Client.Mvvm.ViewModel.Extensions
{
    // Caliburn screen over a model, with selection and expansion state.
    public class ScreenObjectViewModel<T> : Screen, IObjectViewModel<T>, IDisposable
    {
        private bool _isSelected;
        private bool _isExpanded;

        public ScreenObjectViewModel(T model)
        {
            Model = model;
        }

        public T Model { get; }

        object IModelWrapper.Model => Model;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                var old = _isSelected;
                _isSelected = value;
                OnIsSelectedChangedOverride(value, old);
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => Set(ref _isExpanded, value);
        }

        protected virtual void OnIsSelectedChangedOverride(bool newValue, bool oldValue)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
