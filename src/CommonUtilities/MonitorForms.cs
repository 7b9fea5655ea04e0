/*
 * Floating list windows that mirror a monitor model. The base form builds a details ListView and
 * subscribes to the model's change event. Each subclass rebuilds its whole list in FillList, once
 * when constructed and again on every change. It reads the model's collection under the same lock
 * the model writes under. Changes raised on a worker thread are marshalled to the UI thread with
 * BeginInvoke.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace Agilent.BasebandStudio.N5103.CommonUtilities
{
    /// <summary>
    /// A floating window that lists a model's entries and keeps them current from the model's
    /// event, which may come from another thread. Closing hides it; DisposeMe disposes it.
    /// </summary>
    public abstract class MonitorForm : Form
    {
        protected ListView m_listView;

        protected MonitorForm(string title, Model model, string[] columns)
        {
            Text = title;
            Width = 620;
            Height = 300;
            m_listView = new ListView();
            m_listView.Dock = DockStyle.Fill;
            m_listView.View = View.Details;
            foreach (string column in columns)
                m_listView.Columns.Add(column, 110, HorizontalAlignment.Left);
            // The last column is widened for the longest text; an empty columns array makes this
            // index -1 and throws.
            m_listView.Columns[columns.Length - 1].Width = 280;
            Controls.Add(m_listView);
            model.OnModelChanged += new ModelChangedHandler(OnModelChanged);
        }

        public void DisposeMe()
        {
            Dispose();
        }

        protected abstract void FillList();

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling the close keeps the form and its subscription alive so it can be shown
            // again; DisposeMe is what actually releases it.
            e.Cancel = true;
            Hide();
        }

        private void OnModelChanged(object sender, EventArgs e)
        {
            // BeginInvoke queues FillList without waiting, so the thread that raised the model
            // event does not block on the UI thread.
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(FillList));
            else
                FillList();
        }
    }

    public class StatusMonitorForm : MonitorForm
    {
        private StatusMonitorModel m_model;

        public StatusMonitorForm(StatusMonitorModel model) : base("Status Monitor", model, new string[] { "Status", "Value" })
        {
            m_model = model;
            FillList();
        }

        protected override void FillList()
        {
            // The list is cleared and rebuilt in full on each change rather than updated item by
            // item.
            m_listView.Items.Clear();
            lock (m_model.Values)
            {
                foreach (KeyValuePair<string, string> status in m_model.Values)
                    m_listView.Items.Add(new ListViewItem(new string[] { status.Key, status.Value }));
            }
        }
    }

    public class MessageWindowForm : MonitorForm
    {
        private MessageMonitorModel m_model;

        public MessageWindowForm(MessageMonitorModel model) : base("Message Log", model, new string[] { "Time", "Type", "Source", "Message" })
        {
            m_model = model;
            FillList();
        }

        protected override void FillList()
        {
            m_listView.Items.Clear();
            lock (m_model.Messages)
            {
                foreach (Message message in m_model.Messages)
                    m_listView.Items.Add(new ListViewItem(new string[] {
                        message.Time.ToLongTimeString(), message.MessageType.ToString(), message.Source, message.MessageText }));
            }
        }
    }
}
