/*
 * Shows the timing measurement as two labels: its on/off operating state and the link as
 * LinkController.ToString formats it. Nothing here subscribes to link events, so the link label
 * changes only when ShowSettings runs again.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using Agilent.BasebandStudio.N5103.Cpri;

#endregion

namespace Agilent.BasebandStudio.N5103.TimingMeasurement
{
    /// <summary>
    /// The timing measurement's operating state and the link it measures.
    /// </summary>
    public class TimingMeasurementView : RETestView
    {
        #region Data
        private Label m_operatingStateLabel;
        private Label m_linkLabel;
        #endregion

        public TimingMeasurementView(RETest reTest) : base(reTest)
        {
            m_operatingStateLabel = AddLabel("Operating state");
            m_linkLabel = AddLabel("Link");
            ShowSettings();
        }

        protected override void ShowSettings()
        {
            m_operatingStateLabel.Text = OnOff(m_reTest.TimingMeasurementOpState);
            m_linkLabel.Text = m_reTest.GetLinkController().ToString();
        }
    }
}
