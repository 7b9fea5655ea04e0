/*
 * Shows the uplink's operating state and lets the user choose its destination from every
 * DestinationTypeEnum value. A choice goes straight to the UplinkController. ShowSettings copies
 * the destination back into the list and disables the list while m_playing is set.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using Agilent.BasebandStudio.N5103.Cpri;

#endregion

namespace Agilent.BasebandStudio.N5103.Uplink
{
    /// <summary>
    /// The uplink's operating state and its destination, which is locked while the test runs.
    /// </summary>
    public class UplinkView : RETestView
    {
        #region Data
        private Label m_operatingStateLabel;
        private ComboBox m_destinationComboBox;
        #endregion

        public UplinkView(RETest reTest) : base(reTest)
        {
            m_operatingStateLabel = AddLabel("Operating state");
            m_destinationComboBox = AddComboBox("Destination", Enum.GetValues(typeof(DestinationTypeEnum)), new EventHandler(OnDestinationChanged));
            ShowSettings();
        }

        protected override void ShowSettings()
        {
            m_operatingStateLabel.Text = OnOff(m_reTest.UplinkOpState);
            m_destinationComboBox.SelectedItem = m_reTest.GetUplinkController().DestinationType;
            m_destinationComboBox.Enabled = !m_playing;
        }

        private void OnDestinationChanged(object sender, EventArgs e)
        {
            // The cast unboxes the enum value the list was filled with. A null selection throws
            // NullReferenceException here.
            m_reTest.GetUplinkController().DestinationType = (DestinationTypeEnum)m_destinationComboBox.SelectedItem;
        }
    }
}
