/*
 * Describes the N5101A/N5103A hardware system. It creates one HgController and one property bag at
 * construction and hands the bag to the framework's property grid. The bag reads the mode from the
 * system on each get. It keeps the SFP text as a snapshot, so the SFP rows stay null until
 * UpdateSfpDetails runs and do not follow later module changes until it runs again.
 */
#region Using Directives

using System;
using System.ComponentModel;

using Agilent.BasebandStudio.HwSystem;

#endregion

namespace Agilent.BasebandStudio.N5103.HardwareSystem
{
    /// <summary>
    /// The N5101A/N5103A hardware system: one HgController.
    /// </summary>
    public class N5101A_N5103A_HwSystem : Base_HwSystem
    {
        private HgController m_hgController;
        private N5101A_N5103A_HwSystem_PropertyBag m_propertyBag;

        public N5101A_N5103A_HwSystem()
        {
            m_hgController = new HgController();
            m_propertyBag = new N5101A_N5103A_HwSystem_PropertyBag(this);
        }

        public HgController GetHgController()
        {
            return m_hgController;
        }

        /// <summary>
        /// The same bag instance is returned on every get, so its SFP snapshot persists across
        /// property-grid refreshes.
        /// </summary>
        public override object SystemDetailsAsPropertyBag
        {
            get { return m_propertyBag; }
        }
    }

    /// <summary>
    /// What the property grid shows of the hardware system. The SFP lines are read when
    /// UpdateSfpDetails is called.
    /// </summary>
    public class N5101A_N5103A_HwSystem_PropertyBag
    {
        #region Data
        private N5101A_N5103A_HwSystem m_system;
        private string m_sfp1;
        private string m_sfp2;
        #endregion

        public N5101A_N5103A_HwSystem_PropertyBag(N5101A_N5103A_HwSystem system)
        {
            m_system = system;
        }

        public string Mode
        {
            // This is read on each get, so it follows IsSimulation if that changes after
            // construction.
            get { return m_system.IsSimulation ? "Simulated" : "Instrument"; }
        }

        [DisplayName("SFP 1")]
        public string Sfp1
        {
            get { return m_sfp1; }
        }

        [DisplayName("SFP 2")]
        public string Sfp2
        {
            get { return m_sfp2; }
        }

        /// <summary>
        /// Reads cages 1 and 2 through the owning system's controller and stores each module's
        /// ToString text.
        /// </summary>
        public void UpdateSfpDetails()
        {
            m_sfp1 = m_system.GetHgController().GetSfpModule(1).ToString();
            m_sfp2 = m_system.GetHgController().GetSfpModule(2).ToString();
        }
    }
}
