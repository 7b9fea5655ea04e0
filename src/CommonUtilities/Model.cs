/*
 * Small observer types: a Model raises OnModelChanged to its subscribers, OpStateModel raises it
 * only when its on/off state really changes, and Controller holds a model. Message and its event
 * args carry log entries. MessageMonitorModel and StatusMonitorModel change their collections
 * under a lock on that collection and raise the change event after releasing it. Readers such as
 * the monitor forms can take the same lock to see a consistent snapshot.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace Agilent.BasebandStudio.N5103.CommonUtilities
{
    public delegate void ModelChangedHandler(object sender, EventArgs e);
    public delegate void MeasurementsStoppedEventHandler(object sender, EventArgs e);

    public class Model
    {
        public event ModelChangedHandler OnModelChanged;

        /// <summary>
        /// Handlers run synchronously on the caller's thread, which can be a background thread. The
        /// null check skips raising when nobody has subscribed.
        /// </summary>
        protected void RaiseModelChanged(EventArgs e)
        {
            if (OnModelChanged != null)
                OnModelChanged(this, e);
        }
    }

    /// <summary>
    /// A model with an operating state. A change of it raises the event arguments given to the
    /// constructor.
    /// </summary>
    public class OpStateModel : Model
    {
        #region Data
        private bool m_operatingState;
        /// <summary>
        /// This same instance is passed to every change event, so it marks which kind of change
        /// happened.
        /// </summary>
        private EventArgs m_operatingStateChanged;
        #endregion

        public OpStateModel(EventArgs operatingStateChanged)
        {
            m_operatingStateChanged = operatingStateChanged;
        }

        public bool OperatingState
        {
            get { return m_operatingState; }
            set
            {
                // Setting the current value raises nothing, so repeated writes such as Reset
                // setting false on an already false state cause no refresh.
                if (m_operatingState == value)
                    return;
                m_operatingState = value;
                RaiseModelChanged(m_operatingStateChanged);
            }
        }
    }

    /// <summary>
    /// Tells which parameter of a model changed.
    /// </summary>
    public class ParamEventArgs<T> : EventArgs
    {
        private T m_paramChanged;

        public ParamEventArgs(T paramChanged)
        {
            m_paramChanged = paramChanged;
        }

        public T ParamChanged
        {
            get { return m_paramChanged; }
        }
    }

    public class Controller
    {
        private Model m_model;

        public Controller(Model model)
        {
            m_model = model;
        }

        public Model ControllerModel
        {
            get { return m_model; }
        }
    }

    public enum MessageType { Status, Information, Warning, Error };

    public class Message
    {
        #region Data
        private string m_source;
        private string m_messageText;
        private DateTime m_time;
        private MessageType m_messageType;
        #endregion

        public Message(string source, string text, DateTime time, MessageType type)
        {
            m_source = source;
            m_messageText = text;
            m_time = time;
            m_messageType = type;
        }

        public string Source
        {
            get { return m_source; }
        }

        public string MessageText
        {
            get { return m_messageText; }
        }

        public DateTime Time
        {
            get { return m_time; }
        }

        public MessageType MessageType
        {
            get { return m_messageType; }
        }
    }

    public class MessagePostedEventArgs : EventArgs
    {
        private Message m_message;

        public MessagePostedEventArgs(Message message)
        {
            m_message = message;
        }

        public Message GetMessage()
        {
            return m_message;
        }
    }

    /// <summary>
    /// Keeps every posted message. Lock Messages while reading it.
    /// </summary>
    public class MessageMonitorModel : Model
    {
        /// <summary>
        /// Entries are only ever appended here.
        /// </summary>
        private List<Message> m_messages = new List<Message>();

        public List<Message> Messages
        {
            get { return m_messages; }
        }

        public void PostMessage(Message message)
        {
            // Only the Add is under the lock; the event is raised after it is released, so
            // handlers run without holding it.
            lock (m_messages)
                m_messages.Add(message);
            RaiseModelChanged(new MessagePostedEventArgs(message));
        }
    }

    /// <summary>
    /// Named status values, set from the UI thread and from the hardware status thread. Lock
    /// Values while reading it.
    /// </summary>
    public class StatusMonitorModel : Model
    {
        private Dictionary<string, string> m_values = new Dictionary<string, string>();

        public Dictionary<string, string> Values
        {
            get { return m_values; }
        }

        public void SetStatus(string name, string value)
        {
            lock (m_values)
            {
                // An unchanged value returns early without raising the event, so the status thread
                // writing the same SFP text every 500 ms does not refresh the monitor each time.
                if (m_values.ContainsKey(name) && m_values[name] == value)
                    return;
                // The indexer adds a new name or overwrites an existing one.
                m_values[name] = value;
            }
            RaiseModelChanged(EventArgs.Empty);
        }
    }
}
