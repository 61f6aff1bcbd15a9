// Stand-in for the INTEX report shell's EventDispatcher: raises the status and UI-message events
// that the hosting shell subscribes to. The arguments are taken as objects, as the framework
// cannot know the types of the documents it hosts.
using System;
using ReflectionStudio.Core.Common;

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType
    {
        UpdateBottomStatus,
        StartProgress
    }

    public class EventDispatcher
    {
        static readonly EventDispatcher instance = new EventDispatcher();

        public static EventDispatcher Instance
        {
            get { return instance; }
        }

        public event EventHandler<StatusEventArgs> OnStatusChange;

        public event EventHandler<UIMessageEventArgs> OnUIMessage;

        public void RaiseStatus(string message)
        {
            RaiseStatus(message, StatusEventType.UpdateBottomStatus);
        }

        public void RaiseStatus(string message, StatusEventType type)
        {
            EventHandler<StatusEventArgs> handler = OnStatusChange;
            if (handler != null)
            {
                handler(this, new StatusEventArgs(message, type));
            }
        }

        public void RaiseUIMessage(string name, params object[] args)
        {
            EventHandler<UIMessageEventArgs> handler = OnUIMessage;
            if (handler != null)
            {
                handler(this, new UIMessageEventArgs(name, args));
            }
        }
    }
}
