// Stand-in for the host framework's hardware-system layer and for the instrument's driver. No
// instrument is attached here: the driver opens only in simulation, with an SFP module in each of
// its two cages, and the change-hardware dialog offers only a new simulated system, since the
// licence stand-in refuses real hardware.
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;

using Agilent.BasebandStudio.Framework;

#endregion

namespace Agilent.BasebandStudio.HwSystem
{
    public abstract class Base_HwSystem
    {
        private bool m_isSimulation;

        public bool IsSimulation
        {
            get { return m_isSimulation; }
            set { m_isSimulation = value; }
        }

        public abstract object SystemDetailsAsPropertyBag { get; }

        public static Base_HwSystem Create(Type type, bool simulation)
        {
            Base_HwSystem system = (Base_HwSystem)Activator.CreateInstance(type);
            system.IsSimulation = simulation;
            return system;
        }
    }

    public class HwSystemManager
    {
        /// <summary>
        /// OK gives a new simulated system of the current type; Cancel gives none.
        /// </summary>
        public static DialogResult RunChangeHwConnectionsWizard(string function, Base_HwSystem current,
                                                                 out string name, out Base_HwSystem system)
        {
            Form dialog = new Form();
            dialog.Text = "Change Hardware Connections";
            dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialog.ClientSize = new Size(360, 110);
            Label label = new Label();
            label.Text = "Function: " + function + "\r\nInstrument hardware needs a licence, so OK connects a new simulated system.";
            label.SetBounds(12, 12, 336, 50);
            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(192, 72, 75, 25);
            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(273, 72, 75, 25);
            dialog.Controls.AddRange(new Control[] { label, okButton, cancelButton });
            dialog.AcceptButton = okButton;
            dialog.CancelButton = cancelButton;

            DialogResult result = dialog.ShowDialog(GUIContext.Owner);
            dialog.Dispose();
            name = function;
            system = result == DialogResult.OK ? Base_HwSystem.Create(current.GetType(), true) : null;
            return result;
        }
    }

    public class SfpModule
    {
        public readonly string Vendor;
        public readonly string PartNumber;
        public readonly string SerialNumber;
        public readonly int Wavelength;

        public SfpModule(string vendor, string partNumber, string serialNumber, int wavelength)
        {
            Vendor = vendor;
            PartNumber = partNumber;
            SerialNumber = serialNumber;
            Wavelength = wavelength;
        }

        public override string ToString()
        {
            return Vendor + " " + PartNumber + ", " + Wavelength + " nm";
        }
    }

    /// <summary>
    /// Stand-in for the instrument's driver. The SERDES of a cage is locked while the link is
    /// enabled on it and the cage holds a module.
    /// </summary>
    public class HgController
    {
        private bool m_isOpen;
        private SfpModule[] m_modules;
        private bool[] m_linkEnabled;

        public HgController()
        {
            m_modules = new SfpModule[] { new SfpModule("SIMULATED", "SFP-1310-LR", "SIM-0001", 1310),
                                          new SfpModule("SIMULATED", "SFP-850-SR", "SIM-0002", 850) };
            m_linkEnabled = new bool[2];
        }

        public bool Open(bool simulation)
        {
            m_isOpen = simulation;
            return m_isOpen;
        }

        public SfpModule GetSfpModule(int cage)
        {
            return m_modules[cage - 1];
        }

        public void SetLink(int sfp, double lineRate, bool enabled)
        {
            m_linkEnabled[sfp - 1] = enabled;
        }

        public bool IsSerdesLocked(int sfp)
        {
            return m_isOpen && m_linkEnabled[sfp - 1] && m_modules[sfp - 1] != null;
        }
    }
}
