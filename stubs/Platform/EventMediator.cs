// Stand-in for the platform's event mediator (Torrimex.Obdatra.EventMediator.EventMediatorFacade): subscribers
// register themselves; a published event is handed to every subscriber method marked
// [EventHandlerAttribute(typeof(ThatEventArgs))], called with the event's value.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Obdatra.EventMediator
{
    /// <summary>
    /// Carries published events to the subscribed objects' handler methods.
    /// </summary>
    public static class EventMediatorFacade
    {
        #region Fields

        private static readonly List<Subscription> _subscriptions = new List<Subscription>();

        #endregion

        #region Public methods

        /// <summary>
        /// Registers the subscriber: its methods (public or not) marked with EventHandlerAttribute receive the
        /// events they name. With invokeOnUIThread, a subscriber that is a control has its handlers run on the
        /// control's thread.
        /// </summary>
        public static void Subscribe(object subscriber, bool invokeOnUIThread)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription(subscriber, invokeOnUIThread));
            }
        }

        /// <summary>
        /// Calls each subscribed handler of this event's type with the event's value. Subscribers that are
        /// disposed controls are dropped. A handler's exception is published and the other handlers still run.
        /// </summary>
        public static void Publish(PublishableEventArgs eventArgs)
        {
            Subscription[] subscriptions;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(delegate(Subscription s)
                {
                    Control control = s.Subscriber as Control;
                    return control != null && control.IsDisposed;
                });
                subscriptions = _subscriptions.ToArray();
            }

            Type eventArgsType = eventArgs.GetType();
            foreach (Subscription subscription in subscriptions)
            {
                foreach (MethodInfo handler in FindHandlers(subscription.Subscriber.GetType(), eventArgsType))
                {
                    Invoke(subscription, handler, eventArgs.Value);
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The instance methods of the type and its base types marked as handlers of this event type.
        /// </summary>
        private static List<MethodInfo> FindHandlers(Type subscriberType, Type eventArgsType)
        {
            List<MethodInfo> handlers = new List<MethodInfo>();
            for (Type type = subscriberType; type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    foreach (EventHandlerAttribute attribute in method.GetCustomAttributes(typeof(EventHandlerAttribute), false))
                    {
                        if (attribute.EventArgsType == eventArgsType)
                        {
                            handlers.Add(method);
                        }
                    }
                }
            }
            return handlers;
        }

        private static void Invoke(Subscription subscription, MethodInfo handler, object value)
        {
            object[] arguments = new object[] { value };
            try
            {
                Control control = subscription.Subscriber as Control;
                if (subscription.InvokeOnUIThread && control != null && control.InvokeRequired)
                {
                    control.Invoke(new MethodInvoker(delegate { handler.Invoke(control, arguments); }));
                }
                else
                {
                    handler.Invoke(subscription.Subscriber, arguments);
                }
            }
            catch (TargetInvocationException exception)
            {
                ExceptionManager.Publish(exception.InnerException);
            }
        }

        #endregion

        #region Subscription

        /// <summary>
        /// One subscribed object and how its handlers are called.
        /// </summary>
        private sealed class Subscription
        {
            public readonly object Subscriber;
            public readonly bool InvokeOnUIThread;

            public Subscription(object subscriber, bool invokeOnUIThread)
            {
                Subscriber = subscriber;
                InvokeOnUIThread = invokeOnUIThread;
            }
        }

        #endregion
    }
}
