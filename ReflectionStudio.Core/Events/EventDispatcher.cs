using System;

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType
    {
        Normal,
        Finished
    }

    public class StatusEventArgs : EventArgs
    {
        public string Message;
        public StatusEventType Type;
    }

    /// <summary>
    /// Carries the documents' status messages to the host program, which shows them.
    /// </summary>
    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public event EventHandler<StatusEventArgs> OnStatusChange;

        public void RaiseStatus(string message, StatusEventType type)
        {
            OnStatusChange?.Invoke(this, new StatusEventArgs { Message = message, Type = type });
        }
    }
}
