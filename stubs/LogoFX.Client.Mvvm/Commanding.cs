// Stand-in for LogoFX.Client.Mvvm.Commanding: delegate commands with a condition and requery on property changes.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Input;

[assembly: InternalsVisibleTo("LogoFX.Client.Bootstrapping")]

namespace LogoFX.Client.Mvvm.Commanding
{
    public interface IActionCommand : ICommand
    {
        void RequeryCanExecute();
    }

    public abstract class ActionCommandBase : IActionCommand
    {
        // Set by UseCommanding: hands a handler to the UI framework's global requery (held weakly there).
        internal static Action<EventHandler> GlobalRequery;

        private readonly Func<bool> _condition;
        private readonly EventHandler _globalRequery;

        protected ActionCommandBase(Func<bool> condition)
        {
            _condition = condition;
            if (GlobalRequery == null) return;
            _globalRequery = (s, e) => RequeryCanExecute();
            GlobalRequery(_globalRequery);
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _condition == null || _condition();

        public abstract void Execute(object parameter);

        // Raised on the UI thread (Caliburn's platform provider; inline without one).
        public void RequeryCanExecute() =>
            Caliburn.Micro.Execute.OnUIThread(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));

        // Requeries when the source raises PropertyChanged for the named property; the source holds the command weakly.
        protected void RequeryOn(object source, LambdaExpression property)
        {
            if (!(source is INotifyPropertyChanged notifier)) return;
            var name = MemberName(property);
            var weak = new WeakReference(this);
            PropertyChangedEventHandler handler = null;
            handler = (s, e) =>
            {
                var command = weak.Target as ActionCommandBase;
                if (command == null) ((INotifyPropertyChanged)s).PropertyChanged -= handler;
                else if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) command.RequeryCanExecute();
            };
            notifier.PropertyChanged += handler;
        }

        internal static string MemberName(LambdaExpression property)
        {
            var body = property.Body is UnaryExpression u ? u.Operand : property.Body;
            return (body as MemberExpression)?.Member.Name
                   ?? throw new ArgumentException("Expected a property expression", nameof(property));
        }
    }

    public class ActionCommand : ActionCommandBase
    {
        private readonly Action _action;

        public ActionCommand(Action action) : this(action, null) { }

        internal ActionCommand(Action action, Func<bool> condition) : base(condition)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public static ActionCommand Do(Action action) => new ActionCommand(action);

        public static CommandCondition When(Func<bool> condition) => new CommandCondition(condition);

        public override void Execute(object parameter) => _action();

        public ActionCommand RequeryOnPropertyChanged<TProperty>(object source, Expression<Func<TProperty>> property)
        {
            RequeryOn(source, property);
            return this;
        }
    }

    // The condition half of ActionCommand.When(...).Do(...).
    public sealed class CommandCondition
    {
        private readonly Func<bool> _condition;

        internal CommandCondition(Func<bool> condition) { _condition = condition; }

        public ActionCommand Do(Action action) => new ActionCommand(action, _condition);
    }

    public class ActionCommand<T> : ActionCommandBase
    {
        private readonly Action<T> _action;

        public ActionCommand(Action<T> action) : base(null)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public static ActionCommand<T> Do(Action<T> action) => new ActionCommand<T>(action);

        public override void Execute(object parameter) => _action(parameter is T value ? value : default(T));
    }
}
