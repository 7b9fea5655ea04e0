// Stand-in for the host framework's component model, runtime context and licence server. Only the
// members that src/ calls or overrides are here. The licence server is not reachable from this
// machine, so its stand-in refuses every feature and the program runs on the demo capability.
#region Using Directives

using System;
using System.Xml;
using System.Windows.Forms;

using Agilent.BasebandStudio.HwSystem;
using Agilent.BasebandStudio.Licensing;
using Agilent.BasebandStudio.Runtime;

#endregion

namespace Agilent.BasebandStudio.Licensing
{
    public class LicensedFeatureAttribute : Attribute
    {
        // The licence server stand-in refuses every feature, so nothing reads the two values.
        public LicensedFeatureAttribute(string feature, string version)
        {
        }
    }

    /// <summary>
    /// Stand-in for the licence server: no licence can be had here, so every check is refused.
    /// </summary>
    public class LicenseServer
    {
        public static bool IsLicensed(LicensedFeatureAttribute[] features)
        {
            return false;
        }
    }
}

namespace Agilent.BasebandStudio.Runtime
{
    /// <summary>
    /// Writes to the main form's application status panel.
    /// </summary>
    public class ApplicationStatusSink
    {
        private static StatusBarPanel s_panel;

        public static StatusBarPanel Panel
        {
            set { s_panel = value; }
        }

        public static void Report(string text)
        {
            s_panel.Text = text;
        }

        public static void Clear()
        {
            s_panel.Text = "";
        }
    }
}

namespace Agilent.BasebandStudio.Framework
{
    public class GUIContext
    {
        private static Form s_owner;

        public static Form Owner
        {
            get { return s_owner; }
            set { s_owner = value; }
        }
    }

    public interface ISupportFramework
    {
        LicensedFeatureAttribute[] GetFeatures();
        bool IsDirty { get; }
        Capability[] GetCapabilities();
        DemoCapability[] GetDemoCapabilities();
        void SetHardwareSystem(Base_HwSystem system);
        FrameworkTreeNodeBase[] GetNodes();
        void Import(XmlReader r);
        void Export(XmlWriter w);
        void Reset();
        void Start();
        void Stop();
        void Exit();
    }

    public abstract class ComponentBase : ISupportFramework
    {
        #region Data
        private Base_HwSystem m_hwSystem;
        #endregion

        public event EventHandler RevertToSimulatedHw;

        public abstract LicensedFeatureAttribute[] GetFeatures();
        public abstract bool IsDirty { get; }
        public abstract Capability[] GetCapabilities();
        public abstract DemoCapability[] GetDemoCapabilities();
        public abstract FrameworkTreeNodeBase[] GetNodes();
        public abstract void Import(XmlReader r);
        public abstract void Export(XmlWriter w);
        public abstract void Reset();
        public abstract void Start();
        public abstract void Stop();
        public abstract void Exit();

        public virtual void SetHardwareSystem(Base_HwSystem system)
        {
            m_hwSystem = system;
        }

        public Base_HwSystem GetHardwareSystem()
        {
            return m_hwSystem;
        }

        /// <summary>
        /// Asks the model to switch to a simulated hardware system of the same type.
        /// </summary>
        protected void OnRevertToSimulatedHw()
        {
            if (RevertToSimulatedHw != null)
                RevertToSimulatedHw(this, EventArgs.Empty);
        }
    }

    public class Capability
    {
        private string m_name;
        private Type m_hwSystemType;

        public Capability(string name, Type hwSystemType)
        {
            m_name = name;
            m_hwSystemType = hwSystemType;
        }

        public string Name
        {
            get { return m_name; }
        }

        public Type HwSystemType
        {
            get { return m_hwSystemType; }
        }
    }

    public class DemoCapability
    {
        private Capability m_capability;

        // The demo name is shown nowhere here; the model runs the capability it wraps.
        public DemoCapability(string name, Capability capability)
        {
            m_capability = capability;
        }

        public Capability Capability
        {
            get { return m_capability; }
        }
    }

    public class FrameworkTreeNodeBase : TreeNode
    {
        private Control m_view;

        public FrameworkTreeNodeBase(string text, Control view) : base(text)
        {
            m_view = view;
        }

        public Control View
        {
            get { return m_view; }
        }
    }

    /// <summary>
    /// The hardware node: the main form shows its hardware control for it.
    /// </summary>
    public class InstrumentTreeNode : FrameworkTreeNodeBase
    {
        public InstrumentTreeNode() : base("Instrument", null)
        {
        }
    }

    public abstract class FrameworkModel
    {
        #region Data
        private ISupportFramework m_component;
        private string m_function;
        private Base_HwSystem m_hwSystem;
        #endregion

        public event EventHandler HwSystemChanged;

        /// <summary>
        /// Creates the components and sets the first hardware system. Without a licence the first
        /// demo capability is run on a simulated system.
        /// </summary>
        protected FrameworkModel()
        {
            m_component = CreateComponents()[0];
            ((ComponentBase)m_component).RevertToSimulatedHw += new EventHandler(OnRevertToSimulatedHw);
            Capability capability = m_component.GetCapabilities()[0];
            bool licensed = LicenseServer.IsLicensed(m_component.GetFeatures());
            if (!licensed)
                capability = m_component.GetDemoCapabilities()[0].Capability;
            m_function = capability.Name;
            SetCurrentHwSystem(m_function, Base_HwSystem.Create(capability.HwSystemType, !licensed));
        }

        protected abstract ISupportFramework[] CreateComponents();
        public abstract string ApplicationName { get; }
        public abstract string ApplicationVersion { get; }
        public abstract string ApplicationReleaseDate { get; }
        public abstract string ApplicationCopyrightYear { get; }

        public ISupportFramework GetCurrentComponent()
        {
            return m_component;
        }

        public Base_HwSystem GetCurrentHwSystem()
        {
            return m_hwSystem;
        }

        public string GetCurrentFunction()
        {
            return m_function;
        }

        /// <summary>
        /// The system is kept before the component gets it, so that a revert to simulated hardware
        /// inside the component's call leaves the simulated system current.
        /// </summary>
        public void SetCurrentHwSystem(string name, Base_HwSystem system)
        {
            m_function = name;
            m_hwSystem = system;
            m_component.SetHardwareSystem(system);
            if (HwSystemChanged != null)
                HwSystemChanged(this, EventArgs.Empty);
        }

        public void RunSelfTestsWithProgressForm()
        {
            MessageBox.Show(GUIContext.Owner, "Self-tests need an instrument; none is attached here.",
                            "Run Self-Tests", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public void TestIOConnectionsWithProgressForm()
        {
            MessageBox.Show(GUIContext.Owner, "Testing I/O connections needs an instrument; none is attached here.",
                            "Test I/O Connections", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void OnRevertToSimulatedHw(object sender, EventArgs e)
        {
            SetCurrentHwSystem(m_function, Base_HwSystem.Create(m_hwSystem.GetType(), true));
        }
    }
}
