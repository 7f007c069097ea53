// Stand-in for the platform's event mediator interface (Torrimex.Obdatra.EventMediatorInterface): the attribute
// that marks a subscriber's method as the handler of one published event.
using System;

namespace Torrimex.Obdatra.EventMediatorInterface
{
    /// <summary>
    /// Marks a method (public or private) as the handler of the event whose args type is given. The event
    /// mediator calls it with the event's value as its one argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class EventHandlerAttribute : Attribute
    {
        #region Fields

        private readonly Type _eventArgsType;

        #endregion

        #region Construction

        public EventHandlerAttribute(Type eventArgsType)
        {
            _eventArgsType = eventArgsType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The args type of the event the method handles.
        /// </summary>
        public Type EventArgsType
        {
            get
            {
                return _eventArgsType;
            }
        }

        #endregion
    }
}
