#region Using Directives

using System;
using System.Collections;
using System.Windows.Forms;

#endregion

namespace Agilent.BasebandStudio.N5103.Cpri
{
    /// <summary>
    /// Base of the views: a column of captioned controls laid out top-down. Refresh re-reads the
    /// settings into the controls, on the UI thread, since the hardware status thread can call it.
    /// PlayView and StopView only record the run state; the view shows it on its next Refresh.
    /// </summary>
    public abstract class RETestView : UserControl
    {
        #region Data
        protected RETest m_reTest;
        protected bool m_playing;
        private int m_nextTop;
        #endregion

        protected RETestView(RETest reTest)
        {
            m_reTest = reTest;
            m_nextTop = 16;
        }

        #region Public Methods

        public void UpdateDisplay()
        {
            Refresh();
        }

        public void PlayView()
        {
            m_playing = true;
        }

        public void StopView()
        {
            m_playing = false;
        }

        public override void Refresh()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(Refresh));
                return;
            }
            ShowSettings();
            base.Refresh();
        }

        #endregion

        #region Protected Methods

        protected abstract void ShowSettings();

        protected static string OnOff(bool on)
        {
            return on ? "On" : "Off";
        }

        protected Label AddLabel(string caption)
        {
            Label value = new Label();
            AddRow(caption, value);
            return value;
        }

        protected ComboBox AddComboBox(string caption, IEnumerable items, EventHandler changed)
        {
            ComboBox choice = new ComboBox();
            choice.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (object item in items)
                choice.Items.Add(item);
            choice.SelectionChangeCommitted += changed;
            AddRow(caption, choice);
            return choice;
        }

        protected void AddRow(string caption, Control control)
        {
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(16, m_nextTop + 3, 170, 20);
            control.SetBounds(190, m_nextTop, 260, control.Height);
            Controls.Add(label);
            Controls.Add(control);
            m_nextTop += 32;
        }

        #endregion
    }
}
