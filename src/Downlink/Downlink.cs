/*
 * Holds the downlink's settings as a model wrapped in a controller. DownlinkModel builds a
 * four-row AxC table and raises a model-changed event tagged AxCTable whenever a cell of that
 * table changes, while the operating-state event args go to the base constructor. Views bind to
 * AxCTable directly, so an edit made through a bound grid reaches the model through the table's
 * ColumnChanged event rather than through a setter.
 */
#region Using Directives

using System;
using System.Data;

using Agilent.BasebandStudio.N5103.CommonUtilities;

#endregion

namespace Agilent.BasebandStudio.N5103.Downlink
{
    public enum DownlinkParam { OperatingState, AxCTable };

    public class DownlinkEventArgs : ParamEventArgs<DownlinkParam>
    {
        public DownlinkEventArgs(DownlinkParam paramChanged) : base(paramChanged)
        {
        }
    }

    /// <summary>
    /// The downlink's operating state and its AxC table: AxC 1 to 4, each enabled or not, with a
    /// gain in dB.
    /// </summary>
    public class DownlinkModel : OpStateModel
    {
        private DataTable m_axcTable;

        public DownlinkModel() : base(new DownlinkEventArgs(DownlinkParam.OperatingState))
        {
            m_axcTable = new DataTable("AxC");
            // The AxC number column is read-only, so rows keep the numbers 1 to 4 set below. The
            // other two columns reject DBNull, so clearing a cell throws instead of storing no
            // value.
            m_axcTable.Columns.Add("AxC", typeof(int)).ReadOnly = true;
            m_axcTable.Columns.Add("Enabled", typeof(bool)).AllowDBNull = false;
            m_axcTable.Columns.Add("Gain (dB)", typeof(double)).AllowDBNull = false;
            // Rows start disabled with 0 dB gain. The change handler is attached only after the
            // rows are added, so filling the table raises no model change.
            for (int axc = 1; axc <= 4; axc++)
                m_axcTable.Rows.Add(new object[] { axc, false, 0.0 });
            m_axcTable.ColumnChanged += new DataColumnChangeEventHandler(OnAxCTableChanged);
        }

        public DataTable AxCTable
        {
            get { return m_axcTable; }
        }

        /// <summary>
        /// There is no comparison of old and new values, so every column change of any row gives
        /// one AxCTable notification.
        /// </summary>
        private void OnAxCTableChanged(object sender, DataColumnChangeEventArgs e)
        {
            RaiseModelChanged(new DownlinkEventArgs(DownlinkParam.AxCTable));
        }
    }

    public class DownlinkController : Controller
    {
        public DownlinkController(DownlinkModel model) : base(model)
        {
        }
    }
}
