/*
 * Lets the user pick the link's line rate and SFP cage, and shows the selected cage's module and
 * the SFP/SERDES status. Combo box changes write straight into the LinkController, and the
 * controller's SfpSelectionChanged event comes back to refresh the module label. ShowSettings
 * copies the controller's values into the controls. If setting SelectedItem fires a change
 * handler, the value written back equals the stored one, so the controller raises nothing.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using Agilent.BasebandStudio.N5103.Cpri;

#endregion

namespace Agilent.BasebandStudio.N5103.Link
{
    /// <summary>
    /// The CPRI view: line rate and SFP, the selected SFP's module, and the SFP/SERDES status.
    /// </summary>
    public class LinkSettingsView : RETestView
    {
        #region Data
        private ComboBox m_lineRateComboBox;
        private ComboBox m_sfpComboBox;
        private Label m_sfpModuleLabel;
        private Label m_sfpSerdesStatusLabel;
        #endregion

        public LinkSettingsView(RETest reTest) : base(reTest)
        {
            m_lineRateComboBox = AddComboBox("Line rate (Mbit/s)", LinkController.LineRates, new EventHandler(OnLineRateChanged));
            m_sfpComboBox = AddComboBox("SFP", LinkController.Sfps, new EventHandler(OnSfpChanged));
            m_sfpModuleLabel = AddLabel("SFP module");
            m_sfpSerdesStatusLabel = AddLabel("SFP/SERDES status");
            // Only the SFP event is subscribed, so the status label changes only when ShowSettings
            // runs. ShowSettings never fills the module label, so that label stays empty until the
            // SFP changes or UpdateSfpModuleDisplay is called.
            m_reTest.GetLinkController().SfpSelectionChanged += new SfpSelectionChangedEventHandler(OnSfpSelectionChanged);
            ShowSettings();
        }

        /// <summary>
        /// Passing true disables both selectors and false enables them. The labels are not
        /// affected.
        /// </summary>
        public void ParameterBlockingLink(bool block)
        {
            m_lineRateComboBox.Enabled = !block;
            m_sfpComboBox.Enabled = !block;
        }

        public void UpdateSfpModuleDisplay()
        {
            // Looks up the module through the hardware system's controller, using the cage
            // currently chosen in the link controller.
            m_sfpModuleLabel.Text = m_reTest.GetHardwareSystem().GetHgController().GetSfpModule(m_reTest.GetLinkController().Sfp).ToString();
        }

        protected override void ShowSettings()
        {
            LinkController link = m_reTest.GetLinkController();
            m_lineRateComboBox.SelectedItem = link.LineRate;
            m_sfpComboBox.SelectedItem = link.Sfp;
            m_sfpSerdesStatusLabel.Text = link.SfpSerdesStatus;
        }

        private void OnLineRateChanged(object sender, EventArgs e)
        {
            // The unboxing cast needs a boxed double, which LineRates supplies. A null selection
            // throws NullReferenceException here.
            m_reTest.GetLinkController().LineRate = (double)m_lineRateComboBox.SelectedItem;
        }

        private void OnSfpChanged(object sender, EventArgs e)
        {
            m_reTest.GetLinkController().Sfp = (int)m_sfpComboBox.SelectedItem;
        }

        private void OnSfpSelectionChanged(object sender, SfpSelectionChangedEventArgs e)
        {
            UpdateSfpModuleDisplay();
        }
    }
}
