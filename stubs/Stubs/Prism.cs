// Stand-in for Prism.Core's events and commands, which the package registry does not serve:
// an event aggregator with one event instance per type, and a command that runs its action.

#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;

#endregion

namespace Prism.Events
{
    public enum ThreadOption
    {
        UIThread
    }

    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        #region Fields

        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        #endregion

        #region Methods

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            if (!_events.TryGetValue(typeof(TEvent), out var existing))
            {
                existing = new TEvent { UIContext = _uiContext };
                _events[typeof(TEvent)] = existing;
            }
            return (TEvent)existing;
        }

        #endregion
    }

    public abstract class EventBase
    {
        #region Fields

        private readonly List<Action<object>> _handlers = new List<Action<object>>();

        #endregion

        #region Properties

        internal SynchronizationContext UIContext { get; set; }

        #endregion

        #region Methods

        protected void AddHandler(Action<object> handler)
        {
            _handlers.Add(handler);
        }

        /// <summary>
        /// UIThread handlers are posted to the UI context the aggregator was made on; without one
        /// they run on the publishing thread.
        /// </summary>
        protected void PublishPayload(object payload)
        {
            foreach (var handler in _handlers.ToList())
            {
                if (UIContext == null)
                {
                    handler(payload);
                }
                else
                {
                    UIContext.Post(_ => handler(payload), null);
                }
            }
        }

        #endregion
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// This Subscribe ignores the thread option and returns no subscription token, and it holds
        /// the handler strongly, unlike Prism, whose Subscribe returns a SubscriptionToken, follows
        /// the chosen thread option and by default keeps only a weak reference to the handler.
        /// </summary>
        public void Subscribe(Action action, ThreadOption threadOption)
        {
            AddHandler(_ => action());
        }

        public void Publish()
        {
            PublishPayload(null);
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            AddHandler(payload => action((TPayload)payload));
        }

        public void Publish(TPayload payload)
        {
            PublishPayload(payload);
        }
    }
}

namespace Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        #region Fields

        private readonly Action<T> _executeMethod;

        #endregion

        #region Constructor

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handlers added here are dropped, so no listener is ever told that the command's state
        /// changed; Prism's DelegateCommand keeps them and raises this event from
        /// RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _executeMethod((T)parameter);
        }

        #endregion
    }
}
