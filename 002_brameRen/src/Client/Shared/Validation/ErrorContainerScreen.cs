using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;

namespace brameRen.Client.Shared.Validation
{
    /// <summary>
    /// A screen that keeps validation errors per property and reports them to bindings.
    /// </summary>
    public abstract class ErrorContainerScreen : Screen, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _errors.Count > 0;

        public IEnumerable GetErrors(string propertyName) =>
            propertyName != null && _errors.TryGetValue(propertyName, out var list) ? list.ToArray() : new string[0];

        /// <summary>
        /// Replaces the errors of a property; none clears them.
        /// </summary>
        protected void SetErrors(string propertyName, params string[] errors)
        {
            if (errors.Length > 0) _errors[propertyName] = errors.ToList();
            else if (!_errors.Remove(propertyName)) return;
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            NotifyOfPropertyChange(nameof(HasErrors));
        }
    }
}
