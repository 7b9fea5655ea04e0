/*
 * Edits the RETest's control-and-management settings, the HDLC rate and the Ethernet pointer, and
 * sends a typed message on either channel. The combo boxes write straight to RETest on a committed
 * selection, and ShowSettings reads the values back on refresh. ParameterBlockingLink and
 * EnableSendButtons are the public switches for locking the settings and allowing sends. Both send
 * buttons share one click handler.
 */
#region Using Directives

using System;
using System.Collections;
using System.Windows.Forms;

#endregion

namespace Agilent.BasebandStudio.N5103.Cpri
{
    /// <summary>
    /// The C&amp;M view: HDLC rate and Ethernet pointer, and a message to send on either channel
    /// while the test runs.
    /// </summary>
    public class CMView : RETestView
    {
        #region Data
        private ComboBox m_hdlcRateComboBox;
        private ComboBox m_ethernetPointerComboBox;
        private TextBox m_messageTextBox;
        private Button m_sendHdlcButton;
        private Button m_sendEthernetButton;
        #endregion

        public CMView(RETest reTest) : base(reTest)
        {
            // The pointer choices are 0 (off) followed by 20 through 63, which makes 45 entries.
            // They are boxed ints, matching the int cast in OnEthernetPointerChanged.
            ArrayList pointers = new ArrayList();
            pointers.Add(0);
            for (int pointer = 20; pointer <= 63; pointer++)
                pointers.Add(pointer);
            m_hdlcRateComboBox = AddComboBox("HDLC rate (kbit/s, 0 = off)", new int[] { 0, 240, 480, 960 }, new EventHandler(OnHdlcRateChanged));
            m_ethernetPointerComboBox = AddComboBox("Ethernet pointer (0 = off)", pointers, new EventHandler(OnEthernetPointerChanged));
            m_messageTextBox = new TextBox();
            AddRow("Message", m_messageTextBox);
            m_sendHdlcButton = new Button();
            m_sendHdlcButton.Text = "Send HDLC";
            m_sendHdlcButton.Click += new EventHandler(OnSendClicked);
            AddRow("", m_sendHdlcButton);
            m_sendEthernetButton = new Button();
            m_sendEthernetButton.Text = "Send Ethernet";
            m_sendEthernetButton.Click += new EventHandler(OnSendClicked);
            AddRow("", m_sendEthernetButton);
            // Sending starts disabled until EnableSendButtons(true) is called.
            EnableSendButtons(false);
            ShowSettings();
        }

        public void ParameterBlockingLink(bool block)
        {
            m_hdlcRateComboBox.Enabled = !block;
            m_ethernetPointerComboBox.Enabled = !block;
        }

        public void EnableSendButtons(bool enable)
        {
            m_sendHdlcButton.Enabled = enable;
            m_sendEthernetButton.Enabled = enable;
        }

        protected override void ShowSettings()
        {
            // Boxed ints compare by value, so the stored number selects the entry holding the same
            // number.
            m_hdlcRateComboBox.SelectedItem = m_reTest.HdlcRate;
            m_ethernetPointerComboBox.SelectedItem = m_reTest.EthernetPointer;
        }

        private void OnHdlcRateChanged(object sender, EventArgs e)
        {
            m_reTest.HdlcRate = (int)m_hdlcRateComboBox.SelectedItem;
        }

        private void OnEthernetPointerChanged(object sender, EventArgs e)
        {
            m_reTest.EthernetPointer = (int)m_ethernetPointerComboBox.SelectedItem;
        }

        private void OnSendClicked(object sender, EventArgs e)
        {
            // The sender picks the channel: the Ethernet button passes true, the HDLC button
            // false.
            m_reTest.SendCMMessage(sender == m_sendEthernetButton, m_messageTextBox.Text);
        }
    }
}
