/*
 * Builds the baseband component that ties one RETest object to its views, a navigation tree and
 * two monitor forms, and passes framework calls (start, stop, reset, import, export and hardware
 * selection) on to that object. The constructor creates RETest first, gives it to every view,
 * nests the view nodes under a CPRI node and subscribes to controller and model events. The
 * handlers turn operating-state parameter changes into OnOpStateChanged events, send posted
 * messages to message boxes or the status bar, and refresh views when the link rate or SFP
 * selection changes. Reset and the Proceed checks refuse to act while the link is connected or
 * playing, and show a warning instead.
 */
#region Using Directives

using System;
using System.Xml;
using System.Windows.Forms;

using Agilent.BasebandStudio.Framework;
using Agilent.BasebandStudio.Runtime;
using Agilent.BasebandStudio.HwSystem;
using Agilent.BasebandStudio.Licensing;

using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Downlink;
using Agilent.BasebandStudio.N5103.Cpri;
using Agilent.BasebandStudio.N5103.Uplink;
using Agilent.BasebandStudio.N5103.BER;
using Agilent.BasebandStudio.N5103.TimingMeasurement;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.Link;
using Agilent.BasebandStudio.N5103.HardwareSystem;
// Both System.Windows.Forms and CommonUtilities name a Message.
using Message = Agilent.BasebandStudio.N5103.CommonUtilities.Message;

#endregion

namespace Agilent.BasebandStudio.N5103
{
    /// <summary>
    /// Main class for the N5103A CPRI RE Test baseband component
    /// </summary>
    public class N5103Component : ComponentBase
    {
        #region Data

        /// <summary>
        /// Name and Version are written as XML attributes by Export and replaced by Import. The
        /// constructor sets its default here independently of AppVersion.Version.
        /// </summary>
        private string _name;
        private string _version;
        private InstrumentTreeNode m_hwNode;
        private FrameworkTreeNodeBase m_cpriNode;
        private FrameworkTreeNodeBase m_cmNode;
        private FrameworkTreeNodeBase m_uplinkNode;
        private FrameworkTreeNodeBase m_downlinkNode;
        private FrameworkTreeNodeBase m_berNode;
        private FrameworkTreeNodeBase m_tmNode;
        private FrameworkTreeNodeBase m_markersNode;
        /// <summary>
        /// Holds the hardware node and the CPRI node. GetNodes returns this same array instance.
        /// </summary>
        private FrameworkTreeNodeBase[] m_topLevelNodes;
        private DownlinkView m_downlinkView;
        private CMView m_cmView;
        private UplinkView m_uplinkView;
        private MarkersView m_markersView;
        private LinkSettingsView m_cpriView;
        private BerView m_berView;
        private TimingMeasurementView m_tmView;
        private StatusMonitorForm m_statusMonitorForm;
        private MessageWindowForm m_messageWindowForm;
        /// <summary>
        /// The single test object shared by every view and form. All of them read and change the
        /// same state through it.
        /// </summary>
        private RETest m_reTest;

        #endregion

        #region Events

        /// <summary>
        /// Carries an Activity and its on/off state. It is raised from the model-change handlers,
        /// and once per activity (three times) from UpdateDisplay.
        /// </summary>
        public event OpStateChangedHandler OnOpStateChanged;
        /// <summary>
        /// Re-raises RETest.MeasurementsStoppedEvent with this component as the sender.
        /// </summary>
        public event MeasurementsStoppedEventHandler MeasurementsStopped;

        #endregion

        #region Construction

        public N5103Component()
        {
            _name = "N5103 Component";
            _version = "1.0.0.0";
            m_hwNode = null;
            m_cpriNode = null;
            m_cmNode = null;
            m_uplinkNode = null;
            m_downlinkNode = null;
            m_berNode = null;
            m_tmNode = null;
            m_markersNode = null;
            m_topLevelNodes = null;

            m_downlinkView = null;
            m_cmView = null;
            m_uplinkView = null;
            m_markersView = null;
            m_cpriView = null;
            m_berView = null;
            m_tmView = null;
            m_statusMonitorForm = null;
            m_messageWindowForm = null;
            m_reTest = null;

            // RETest must exist before the views, because each view constructor takes it as its
            // only argument.
            m_reTest = new RETest();
            m_downlinkView = new DownlinkView(m_reTest);
            m_uplinkView = new UplinkView(m_reTest);
            m_markersView = new MarkersView(m_reTest);
            m_cpriView = new LinkSettingsView(m_reTest);
            m_berView = new BerView(m_reTest);
            m_tmView = new TimingMeasurementView(m_reTest);
            m_cmView = new CMView(m_reTest);

            // Builds the tree: Hardware and CPRI at the top; C&M, Downlink, Uplink, Markers and
            // Timing Measurement as children of CPRI, in that order; and BER nested under Uplink.
            m_hwNode = new InstrumentTreeNode();
            m_cpriNode = new FrameworkTreeNodeBase("CPRI", m_cpriView);
            m_cmNode = new FrameworkTreeNodeBase("C&M", m_cmView);
            m_uplinkNode = new FrameworkTreeNodeBase("Uplink", m_uplinkView);
            m_downlinkNode = new FrameworkTreeNodeBase("Downlink", m_downlinkView);
            m_berNode = new FrameworkTreeNodeBase("Bit Error Rate Measurement", m_berView);
            m_markersNode = new FrameworkTreeNodeBase("Markers", m_markersView);
            m_tmNode = new FrameworkTreeNodeBase("Timing Measurement", m_tmView);

            m_cpriNode.Nodes.Add(m_cmNode);
            m_cpriNode.Nodes.Add(m_downlinkNode);
            m_cpriNode.Nodes.Add(m_uplinkNode);
            m_uplinkNode.Nodes.Add(m_berNode);
            m_cpriNode.Nodes.Add(m_markersNode);
            m_cpriNode.Nodes.Add(m_tmNode);

            m_topLevelNodes = new FrameworkTreeNodeBase[] { m_hwNode, m_cpriNode };

            // Both forms are bound to monitor models taken from the same RETest, so messages
            // posted by any controller show up in them.
            m_statusMonitorForm = new StatusMonitorForm(m_reTest.GetStatusMonitorModel());
            m_messageWindowForm = new MessageWindowForm(m_reTest.GetMessageMonitorModel());

            // Registers the private handlers below once per component. Downlink, uplink and timing
            // changes feed OnOpStateChanged, messages feed dialogs or the status bar, and link
            // events refresh views.
            m_reTest.GetDownlinkController().ControllerModel.OnModelChanged += new ModelChangedHandler(OnDownlinkModelChanged);
            m_reTest.GetUplinkController().ControllerModel.OnModelChanged += new ModelChangedHandler(OnUplinkModelChanged);
            m_reTest.GetTMController().ControllerModel.OnModelChanged += new ModelChangedHandler(OnTMModelChanged);
            m_reTest.GetMessageMonitorModel().OnModelChanged += new ModelChangedHandler(OnMessageModelChanged);
            m_reTest.GetLinkController().SfpSerdesStatusChanged += new SfpSerdesStatusChangedEventHandler(OnSfpSerdesStatusChanged);
            m_reTest.GetLinkController().OnLinkRateChanged += new LinkRateChangedHandler(OnLinkRateChanged);
            m_reTest.GetLinkController().SfpSelectionChanged += new SfpSelectionChangedEventHandler(OnSfpSelectionChanged);
            m_reTest.MeasurementsStoppedEvent += new MeasurementsStoppedEventHandler(OnMeasurementsStopped);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Requires the framework's current hardware system property bag to be an
        /// N5101A_N5103A_HwSystem_PropertyBag. Any other type makes the "as" cast yield null, and
        /// the call then throws.
        /// </summary>
        internal void UpdateSfpDetails()
        {
            (GetHardwareSystem().SystemDetailsAsPropertyBag as N5101A_N5103A_HwSystem_PropertyBag).UpdateSfpDetails();
        }

        /// <summary>
        /// Reads the HG controller from the hardware system that RETest holds, which
        /// SetHardwareSystem assigns, rather than from the base class copy.
        /// </summary>
        internal void UpdateMoreSfpDetails(SFPGrid grid)
        {
            grid.UpdateSfpDetails(m_reTest.GetHardwareSystem().GetHgController());
        }

        /// <summary>
        /// Disposes only the two monitor forms through their DisposeMe. The views and RETest are
        /// left as they are.
        /// </summary>
        public void Dispose()
        {
            m_messageWindowForm.DisposeMe();
            m_statusMonitorForm.DisposeMe();
        }

        public void ShowMessageWindowForm()
        {
            m_messageWindowForm.Show();
        }

        public void ShowStatusMonitorForm()
        {
            m_statusMonitorForm.Show();
        }

        /// <summary>
        /// RETest connects first. The CPRI and C&amp;M views then block parameter editing while the
        /// link is up, and DisconnectLink lifts that block in the same order.
        /// </summary>
        public void ConnectLink()
        {
            m_reTest.ConnectLink();
            m_cpriView.ParameterBlockingLink(true);
            m_cmView.ParameterBlockingLink(true);
        }

        public void DisconnectLink()
        {
            m_reTest.DisconnectLink();
            m_cpriView.ParameterBlockingLink(false);
            m_cmView.ParameterBlockingLink(false);
        }

        public bool UplinkOpState
        {
            get { return m_reTest.UplinkOpState; }
            // Updates the model, then the uplink view. The BER view follows the new state only
            // while the BER controller is playing: true calls PlayView and false calls StopView.
            set
            {
                m_reTest.UplinkOpState = value;
                m_uplinkView.Refresh();
                if (m_reTest.GetUplinkController().GetBerController().IsPlaying)
                {
                    if (value)
                        m_berView.PlayView();
                    else
                        m_berView.StopView();
                    m_berView.Refresh();
                }
            }
        }

        public bool DownlinkOpState
        {
            get { return m_reTest.DownlinkOpState; }
            set
            {
                m_reTest.DownlinkOpState = value;
                m_downlinkView.Refresh();
            }
        }

        public bool TimingMeasurementOpState
        {
            get { return m_reTest.TimingMeasurementOpState; }
            set
            {
                m_reTest.TimingMeasurementOpState = value;
                m_tmView.Refresh();
            }
        }

        /// <summary>
        /// Declares three licensed feature codes, each at version "1.0", that this component
        /// depends on.
        /// </summary>
        public override LicensedFeatureAttribute[] GetFeatures()
        {
            return new LicensedFeatureAttribute[]
            {
                new LicensedFeatureAttribute("N5120A-109", "1.0"),
                new LicensedFeatureAttribute("N5120A-145", "1.0"),
                new LicensedFeatureAttribute("N5120A-121", "1.0")
            };
        }

        public override bool IsDirty
        {
            get { return m_reTest.IsDirty(); }
        }

        /// <summary>
        /// Offers one capability, "CPRI RE Test", bound to the N5101A_N5103A_HwSystem type.
        /// GetDemoCapabilities wraps an equal capability for demo use.
        /// </summary>
        public override Capability[] GetCapabilities()
        {
            return new Capability[]
            {
                new Capability("CPRI RE Test", typeof(N5101A_N5103A_HwSystem))
            };
        }

        public override DemoCapability[] GetDemoCapabilities()
        {
            return new DemoCapability[]
            {
                new DemoCapability("CPRI RE Test Demo", new Capability("CPRI RE Test", typeof(N5101A_N5103A_HwSystem)))
            };
        }

        /// <summary>
        /// Stores the system in the base class first, then in RETest. A system of another type
        /// reaches RETest as null. If the framework has real hardware (IsSimulation false) but
        /// RETest still reports simulated, the base is told to revert to simulated hardware. The
        /// SFP display is refreshed last.
        /// </summary>
        public override void SetHardwareSystem(Base_HwSystem system)
        {
            base.SetHardwareSystem(system);
            m_reTest.SetHardwareSystem(system as N5101A_N5103A_HwSystem);
            if (!system.IsSimulation && m_reTest.IsSimulated())
                base.OnRevertToSimulatedHw();
            m_cpriView.UpdateSfpModuleDisplay();
        }

        public override FrameworkTreeNodeBase[] GetNodes()
        {
            return m_topLevelNodes;
        }

        /// <summary>
        /// Returns false after a modal warning when the link is connected or measurements are
        /// playing, so the caller skips loading. The two methods below apply the same test with
        /// different text.
        /// </summary>
        internal bool ProceedWithQuickSetup()
        {
            if (m_reTest.IsLinkConnected() || m_reTest.IsPlaying())
            {
                string text = "To load a Quick Setup, please disconnect the link first.";
                MessageBox.Show(GUIContext.Owner, text, "Warning",
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        internal bool ProceedWithSettingsFile()
        {
            if (m_reTest.IsLinkConnected() || m_reTest.IsPlaying())
            {
                string text = "To load a setting file, please disconnect the link first.";
                MessageBox.Show(GUIContext.Owner, text, "Warning",
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        internal bool ProceedWithChangeHardware()
        {
            if (m_reTest.IsLinkConnected() || m_reTest.IsPlaying())
            {
                string text = "To change the hardware system, please disconnect the link first.";
                MessageBox.Show(GUIContext.Owner, text, "Warning",
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Name and Version are taken by attribute position, not by attribute name, which matches
        /// the order Export writes them in. If the element has only one attribute,
        /// MoveToNextAttribute leaves the reader on it and Version receives the same value as Name.
        /// Read() then steps past the start element, so RETest.Import begins at the child content.
        /// UpdateDisplay resyncs the views afterwards.
        /// </summary>
        public override void Import(XmlReader r)
        {
            r.MoveToContent();
            if (r.HasAttributes)
            {
                r.MoveToFirstAttribute();
                Name = r.Value;
                r.MoveToNextAttribute();
                Version = r.Value;
                r.MoveToElement();
            }
            r.Read();
            m_reTest.Import(r);
            UpdateDisplay();
        }

        public override void Export(XmlWriter w)
        {
            // Commits pending edits in the downlink table before RETest serializes, so values
            // still being edited are saved too.
            m_downlinkView.AcceptChangesInTable();
            w.WriteStartElement("N5103Component");
            w.WriteAttributeString("Name", Name);
            w.WriteAttributeString("Version", Version);
            m_reTest.Export(w);
            w.WriteEndElement();
        }

        /// <summary>
        /// Uses the same connected-or-playing guard as the Proceed methods. When it blocks, the
        /// method returns after the warning and changes nothing.
        /// </summary>
        public override void Reset()
        {
            if (m_reTest.IsLinkConnected() || m_reTest.IsPlaying())
            {
                string text = "To reset all settings, please disconnect the link first.";
                MessageBox.Show(GUIContext.Owner, text, "Warning",
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            m_reTest.Reset();
            UpdateDisplay();
        }

        /// <summary>
        /// Clears the status bar, then switches the views to playing before RETest.Start runs. The
        /// BER view plays only when the uplink destination is BER and the uplink operating state is
        /// on. An ApplicationException is rethrown to the caller. Any other exception is posted as
        /// an Error message, and OnMessageModelChanged shows it in an error box.
        /// </summary>
        public override void Start()
        {
            ApplicationStatusSink.Clear();
            try
            {
                m_cmView.EnableSendButtons(true);
                m_downlinkView.AcceptChangesInTable();
                m_downlinkView.PlayView();
                m_downlinkView.Refresh();
                m_uplinkView.PlayView();
                m_uplinkView.Refresh();
                if (m_reTest.GetUplinkController().DestinationType == DestinationTypeEnum.BER &&
                    m_reTest.GetUplinkController().OperatingState)
                {
                    m_berView.PlayView();
                    m_berView.Refresh();
                }
                m_reTest.Start();
            }
            catch (ApplicationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                m_reTest.GetMessageMonitorModel().PostMessage(
                    new Message(ex.Source, ex.Message, DateTime.Now, MessageType.Error));
            }
        }

        /// <summary>
        /// Mirrors Start, with one difference: the BER view is stopped whenever the destination is
        /// BER, whatever the uplink state. The status bar is cleared only after RETest.Stop
        /// succeeds. Every exception is posted as an error message and none is rethrown.
        /// </summary>
        public override void Stop()
        {
            try
            {
                m_cmView.EnableSendButtons(false);
                m_downlinkView.StopView();
                m_downlinkView.Refresh();
                m_uplinkView.StopView();
                m_uplinkView.Refresh();
                if (m_reTest.GetUplinkController().DestinationType == DestinationTypeEnum.BER)
                {
                    m_berView.StopView();
                    m_berView.Refresh();
                }
                m_reTest.Stop();
                ApplicationStatusSink.Clear();
            }
            catch (Exception ex)
            {
                m_reTest.GetMessageMonitorModel().PostMessage(
                    new Message(ex.Source, ex.Message, DateTime.Now, MessageType.Error));
            }
        }

        /// <summary>
        /// Refreshes every view, then raises OnOpStateChanged once each for downlink, uplink and
        /// timing measurement with their current states. Listeners therefore resync after Import or
        /// Reset even when no model event fired. Each raise checks for subscribers separately.
        /// </summary>
        public void UpdateDisplay()
        {
            m_cpriView.UpdateDisplay();
            m_downlinkView.UpdateDisplay();
            m_cmView.UpdateDisplay();
            m_uplinkView.UpdateDisplay();
            m_markersView.UpdateDisplay();
            m_berView.Refresh();
            m_tmView.UpdateDisplay();

            OpStateEventArgs oper = new OpStateEventArgs(Activity.Downlink, m_reTest.DownlinkOpState);
            if (OnOpStateChanged != null)
                OnOpStateChanged(this, oper);
            oper = new OpStateEventArgs(Activity.Uplink, m_reTest.UplinkOpState);
            if (OnOpStateChanged != null)
                OnOpStateChanged(this, oper);
            oper = new OpStateEventArgs(Activity.TimingMeasurement, m_reTest.TimingMeasurementOpState);
            if (OnOpStateChanged != null)
                OnOpStateChanged(this, oper);
        }

        public override void Exit()
        {
            m_reTest.Exit();
        }

        /// <summary>
        /// Passes the request to RETest to dispose its hardware status thread.
        /// </summary>
        public void CancelHwStatusThread()
        {
            m_reTest.DisposeHwStatusThread();
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        #endregion

        #region Utility Private Methods

        /// <summary>
        /// Forwards the event only when someone has subscribed.
        /// </summary>
        private void OnMeasurementsStopped(object sender, EventArgs e)
        {
            if (MeasurementsStopped != null)
                MeasurementsStopped(this, e);
        }

        private void OnSfpSerdesStatusChanged(object sender, EventArgs e)
        {
            m_cpriView.Refresh();
        }

        /// <summary>
        /// Reacts only to DownlinkEventArgs whose ParamChanged is OperatingState. Any other
        /// argument type or parameter is ignored. The sender is read as a DownlinkModel to get the
        /// new state. The uplink and timing handlers below follow the same pattern with their own
        /// types.
        /// </summary>
        private void OnDownlinkModelChanged(object sender, EventArgs e)
        {
            if (e is DownlinkEventArgs && (e as DownlinkEventArgs).ParamChanged == DownlinkParam.OperatingState)
            {
                OpStateEventArgs oper = new OpStateEventArgs(Activity.Downlink, (sender as DownlinkModel).OperatingState);
                if (OnOpStateChanged != null)
                    OnOpStateChanged(this, oper);
            }
        }

        private void OnUplinkModelChanged(object sender, EventArgs e)
        {
            if (e is UplinkEventArgs && (e as UplinkEventArgs).ParamChanged == UplinkParam.OperatingState)
            {
                OpStateEventArgs oper = new OpStateEventArgs(Activity.Uplink, (sender as UplinkModel).OperatingState);
                if (OnOpStateChanged != null)
                    OnOpStateChanged(this, oper);
            }
        }

        private void OnTMModelChanged(object sender, EventArgs e)
        {
            if (e is TMEventArgs && (e as TMEventArgs).ParamChanged == TMParam.OperatingState)
            {
                OpStateEventArgs oper = new OpStateEventArgs(Activity.TimingMeasurement, (sender as TMModel).OperatingState);
                if (OnOpStateChanged != null)
                    OnOpStateChanged(this, oper);
            }
        }

        /// <summary>
        /// Routes a posted message by type: Warning and Error open a modal box owned by
        /// GUIContext.Owner, Status goes to the status bar, and other types are ignored.
        /// </summary>
        private void OnMessageModelChanged(object sender, EventArgs e)
        {
            if (e is MessagePostedEventArgs)
            {
                Message message = (e as MessagePostedEventArgs).GetMessage();
                if (message.MessageType == MessageType.Warning)
                {
                    MessageBox.Show(GUIContext.Owner, message.MessageText, "Warning",
                                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else if (message.MessageType == MessageType.Error)
                {
                    MessageBox.Show(GUIContext.Owner, message.MessageText, "Error",
                                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                //update status bar
                else if (message.MessageType == MessageType.Status)
                {
                    ApplicationStatusSink.Report(message.MessageText);
                }
            }
        }

        /// <summary>
        /// A new link rate changes timing and marker displays, so both views are refreshed. A
        /// change of SFP selection below triggers the same two refreshes.
        /// </summary>
        private void OnLinkRateChanged(object sender, LinkRateEventArgs e)
        {
            m_tmView.Refresh();
            m_markersView.Refresh();
        }

        private void OnSfpSelectionChanged(object sender, SfpSelectionChangedEventArgs e)
        {
            m_tmView.Refresh();
            m_markersView.Refresh();
        }

        #endregion
    }

    /// <summary>
    /// Plain class, not derived from EventArgs, carrying which activity changed and its on/off
    /// state. Both values are fixed at construction and read-only after.
    /// </summary>
    public class OpStateEventArgs
    {
        public OpStateEventArgs(Activity which, bool isOn)
        {
            _which = which;
            _isOn = isOn;
        }

        #region Property
        public Activity Activity
        {
            get { return _which; }
        }

        public bool OpState
        {
            get { return _isOn; }
        }

        #endregion

        #region Data
        private Activity _which;
        private bool _isOn;
        #endregion
    }
}
