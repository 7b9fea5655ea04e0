/*
 * Lets the user pick a MarkerSource for each of the two marker outputs, written straight into
 * RETest.Markers. The link's text from LinkController.ToString is shown as a label and refreshed
 * with the settings.
 */
#region Using Directives

using System;
using System.Windows.Forms;

#endregion

namespace Agilent.BasebandStudio.N5103.Cpri
{
    /// <summary>
    /// The two marker outputs, and the link whose frames they mark.
    /// </summary>
    public class MarkersView : RETestView
    {
        #region Data
        private ComboBox[] m_markerComboBoxes;
        private Label m_linkLabel;
        #endregion

        public MarkersView(RETest reTest) : base(reTest)
        {
            m_markerComboBoxes = new ComboBox[2];
            for (int marker = 0; marker < 2; marker++)
                m_markerComboBoxes[marker] = AddComboBox("Marker " + (marker + 1), Enum.GetValues(typeof(MarkerSource)), new EventHandler(OnMarkerChanged));
            m_linkLabel = AddLabel("Link");
            ShowSettings();
        }

        protected override void ShowSettings()
        {
            for (int marker = 0; marker < 2; marker++)
                m_markerComboBoxes[marker].SelectedItem = m_reTest.Markers[marker];
            m_linkLabel.Text = m_reTest.GetLinkController().ToString();
        }

        private void OnMarkerChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            // The box's position in m_markerComboBoxes gives the marker index, so both boxes share
            // this handler. Markers returns RETest's own array, so this write changes the test's
            // setting in place.
            m_reTest.Markers[Array.IndexOf(m_markerComboBoxes, comboBox)] = (MarkerSource)comboBox.SelectedItem;
        }
    }
}
