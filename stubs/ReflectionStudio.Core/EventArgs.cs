// Stand-in for the event arguments of the INTEX report shell's EventDispatcher.
using System;
using ReflectionStudio.Core.Events;

namespace ReflectionStudio.Core.Common
{
    public class StatusEventArgs : EventArgs
    {
        public readonly string Message;
        public readonly StatusEventType Type;

        public StatusEventArgs(string message, StatusEventType type)
        {
            Message = message;
            Type = type;
        }
    }

    public class UIMessageEventArgs : EventArgs
    {
        public readonly string Name;
        public readonly object[] Args;

        public UIMessageEventArgs(string name, object[] args)
        {
            Name = name;
            Args = args;
        }
    }
}
