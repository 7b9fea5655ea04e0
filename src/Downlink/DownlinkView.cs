#region Using Directives

using System;
using System.Windows.Forms;

using Agilent.BasebandStudio.N5103.Cpri;

#endregion

namespace Agilent.BasebandStudio.N5103.Downlink
{
    /// <summary>
    /// The downlink's operating state and its AxC table, which is locked while the test runs.
    /// </summary>
    public class DownlinkView : RETestView
    {
        #region Data
        private Label m_operatingStateLabel;
        private DataGridView m_axcDataGrid;
        #endregion

        public DownlinkView(RETest reTest) : base(reTest)
        {
            m_operatingStateLabel = AddLabel("Operating state");
            m_axcDataGrid = new DataGridView();
            m_axcDataGrid.AllowUserToAddRows = false;
            m_axcDataGrid.AllowUserToDeleteRows = false;
            m_axcDataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_axcDataGrid.DataSource = ((DownlinkModel)m_reTest.GetDownlinkController().ControllerModel).AxCTable;
            AddRow("AxC table", m_axcDataGrid);
            m_axcDataGrid.Height = 120;
            ShowSettings();
        }

        /// <summary>
        /// Commits an edit still being typed in the table.
        /// </summary>
        public void AcceptChangesInTable()
        {
            m_axcDataGrid.EndEdit();
        }

        protected override void ShowSettings()
        {
            m_operatingStateLabel.Text = OnOff(m_reTest.DownlinkOpState);
            m_axcDataGrid.ReadOnly = m_playing;
        }
    }
}
