/*
 * Shows the details of the SFP modules in both cages as a table. SFPGrid has a row per field and a
 * column per cage, and each UpdateSfpDetails call refills it from the hardware controller. SFPForm
 * hosts one grid that fills its client area. The form survives being closed, so a caller keeps one
 * instance, refreshes it through Grid and ends it with DisposeMe.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Forms;

using Agilent.BasebandStudio.HwSystem;

#endregion

namespace Agilent.BasebandStudio.N5103.Hardware
{
    /// <summary>
    /// The SFP modules' details: a row per field, a column per SFP cage.
    /// </summary>
    public class SFPGrid : ListView
    {
        public SFPGrid()
        {
            View = View.Details;
            Columns.Add("Field", 120, HorizontalAlignment.Left);
            Columns.Add("SFP 1", 150, HorizontalAlignment.Left);
            Columns.Add("SFP 2", 150, HorizontalAlignment.Left);
        }

        /// <summary>
        /// Both modules are fetched before the list is cleared, so if fetching fails the old rows
        /// stay. Clearing first means repeated calls replace the rows rather than append to them.
        /// </summary>
        public void UpdateSfpDetails(HgController hg)
        {
            SfpModule sfp1 = hg.GetSfpModule(1);
            SfpModule sfp2 = hg.GetSfpModule(2);
            Items.Clear();
            Items.Add(new ListViewItem(new string[] { "Vendor", sfp1.Vendor, sfp2.Vendor }));
            Items.Add(new ListViewItem(new string[] { "Part number", sfp1.PartNumber, sfp2.PartNumber }));
            Items.Add(new ListViewItem(new string[] { "Serial number", sfp1.SerialNumber, sfp2.SerialNumber }));
            // Wavelength is numeric, so it is turned into text here. The cell shows the bare
            // number, with the unit given in the field name.
            Items.Add(new ListViewItem(new string[] { "Wavelength (nm)", sfp1.Wavelength.ToString(), sfp2.Wavelength.ToString() }));
        }
    }

    /// <summary>
    /// Shows an SFPGrid. Closing hides it, so it can be shown again; DisposeMe disposes it.
    /// </summary>
    public class SFPForm : Form
    {
        private SFPGrid m_grid;

        public SFPForm()
        {
            Text = "SFP Details";
            Width = 460;
            Height = 180;
            m_grid = new SFPGrid();
            m_grid.Dock = DockStyle.Fill;
            Controls.Add(m_grid);
        }

        public SFPGrid Grid
        {
            get { return m_grid; }
        }

        public void DisposeMe()
        {
            Dispose();
        }

        /// <summary>
        /// Cancelling the close and hiding the form keeps it and its grid alive, so a later Show
        /// redisplays the last details. A user's close never disposes the form; only DisposeMe or a
        /// direct Dispose does.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
