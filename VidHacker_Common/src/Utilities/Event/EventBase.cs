using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace VidHacker_Common.Utilities.Event
{
    /// <summary>
    /// Keeps an event's subscriptions; publishing drops the ones whose target was collected.
    /// </summary>
    public abstract class EventBase
    {
        public SynchronizationContext SynchronizationContext { get; set; }

        protected List<IEventSubscription> Subscriptions { get; } = new List<IEventSubscription>();

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            eventSubscription.SubscriptionToken = new SubscriptionToken(Unsubscribe);
            lock (Subscriptions)
                Subscriptions.Add(eventSubscription);
            return eventSubscription.SubscriptionToken;
        }

        protected virtual void InternalPublish(params object[] arguments)
        {
            List<Action<object[]>> strategies = new List<Action<object[]>>();
            lock (Subscriptions)
            {
                for (int i = Subscriptions.Count - 1; i >= 0; i--)
                {
                    var strategy = Subscriptions[i].GetExecutionStrategy();
                    if (strategy == null)
                        Subscriptions.RemoveAt(i);
                    else
                        strategies.Insert(0, strategy);
                }
            }
            foreach (var strategy in strategies)
                strategy(arguments);
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (Subscriptions)
                Subscriptions.RemoveAll(s => s.SubscriptionToken == token);
        }
    }

    /// <summary>
    /// Holds a delegate strongly, or only weakly (its target) so a subscriber can still be collected.
    /// </summary>
    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate _delegate;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private readonly Type _type;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (keepReferenceAlive || @delegate.Target == null)
                _delegate = @delegate;
            else
            {
                _target = new WeakReference(@delegate.Target);
                _method = @delegate.GetMethodInfo();
                _type = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (_delegate != null)
                    return _delegate;
                var target = _target.Target;
                return target == null ? null : _method.CreateDelegate(_type, target);
            }
        }
    }

    /// <summary>Runs a payload-less subscriber on the publisher's thread.</summary>
    public class EventSubscription : IEventSubscription
    {
        private readonly IDelegateReference _actionReference;

        public EventSubscription(IDelegateReference actionReference)
        {
            _actionReference = actionReference;
        }

        public Action Action => (Action)_actionReference.Target;

        public SubscriptionToken SubscriptionToken { get; set; }

        public virtual Action<object[]> GetExecutionStrategy()
        {
            Action action = Action;
            if (action == null)
                return null;
            return arguments => InvokeAction(action);
        }

        public virtual void InvokeAction(Action action) => action();
    }

    /// <summary>Runs a subscriber on the publisher's thread when its filter accepts the payload.</summary>
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference _actionReference;
        private readonly IDelegateReference _filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            _actionReference = actionReference;
            _filterReference = filterReference;
        }

        public Action<TPayload> Action => (Action<TPayload>)_actionReference.Target;

        public Predicate<TPayload> Filter => (Predicate<TPayload>)_filterReference.Target;

        public SubscriptionToken SubscriptionToken { get; set; }

        public virtual Action<object[]> GetExecutionStrategy()
        {
            Action<TPayload> action = Action;
            Predicate<TPayload> filter = Filter;
            if (action == null || filter == null)
                return null;
            return arguments =>
            {
                TPayload argument = arguments != null && arguments.Length > 0 && arguments[0] != null ? (TPayload)arguments[0] : default;
                if (filter(argument))
                    InvokeAction(action, argument);
            };
        }

        public virtual void InvokeAction(Action<TPayload> action, TPayload argument) => action(argument);
    }
}
