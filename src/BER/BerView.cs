/*
 * Shows and edits the uplink bit error rate pattern held by the RETest's BerController, and shows
 * whether a run is measuring. ShowSettings re-reads both on each refresh of the base view. A
 * committed selection writes straight back to the controller.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using Agilent.BasebandStudio.N5103.Cpri;

#endregion

namespace Agilent.BasebandStudio.N5103.BER
{
    /// <summary>
    /// The bit error rate measurement: its pattern, locked while measuring, and whether it
    /// measures.
    /// </summary>
    public class BerView : RETestView
    {
        #region Data
        private ComboBox m_patternComboBox;
        private Label m_stateLabel;
        #endregion

        public BerView(RETest reTest) : base(reTest)
        {
            m_patternComboBox = AddComboBox("Pattern", Enum.GetValues(typeof(BerPattern)), new EventHandler(OnPatternChanged));
            m_stateLabel = AddLabel("State");
            ShowSettings();
        }

        protected override void ShowSettings()
        {
            m_patternComboBox.SelectedItem = m_reTest.GetUplinkController().GetBerController().Pattern;
            // The lock and the label follow the view's own run flag from PlayView and StopView,
            // not BerController.IsPlaying, and change only on the next refresh.
            m_patternComboBox.Enabled = !m_playing;
            m_stateLabel.Text = m_playing ? "Measuring" : "Stopped";
        }

        private void OnPatternChanged(object sender, EventArgs e)
        {
            m_reTest.GetUplinkController().GetBerController().Pattern = (BerPattern)m_patternComboBox.SelectedItem;
        }
    }
}
