/*
 * Runs a CPRI radio-equipment test. It owns the link, downlink, uplink and timing-measurement
 * controllers with their models, the C&M and marker settings, and the message and status models
 * that views subscribe to. Setting the hardware system opens its HgController and starts a
 * background thread that polls the selected SFP into the status model. Start needs a connected
 * link, and disconnecting the link stops a run and raises MeasurementsStoppedEvent. Settings
 * round-trip as an XML fragment, and that same text, compared with a saved copy, decides IsDirty.
 */
#region Using Directives

using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;

using Agilent.BasebandStudio.HwSystem;

using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Link;
using Agilent.BasebandStudio.N5103.Downlink;
using Agilent.BasebandStudio.N5103.Uplink;
using Agilent.BasebandStudio.N5103.BER;
using Agilent.BasebandStudio.N5103.TimingMeasurement;
using Agilent.BasebandStudio.N5103.HardwareSystem;

#endregion

namespace Agilent.BasebandStudio.N5103.Cpri
{
    public enum MarkerSource { Off, BasicFrame, Hyperframe, RadioFrame };

    /// <summary>
    /// The CPRI RE test engine: the link, the C&amp;M channels, downlink, uplink with its bit error
    /// rate measurement, timing measurement and the two marker outputs, run on the hardware
    /// system's HgController, with a thread that watches the selected SFP.
    /// </summary>
    public class RETest
    {
        #region Data

        private LinkController m_linkController;
        private DownlinkModel m_downlinkModel;
        private DownlinkController m_downlinkController;
        private UplinkModel m_uplinkModel;
        private UplinkController m_uplinkController;
        private TMModel m_tmModel;
        private TMController m_tmController;
        private MessageMonitorModel m_messageMonitorModel;
        private StatusMonitorModel m_statusMonitorModel;
        /// <summary>
        /// Null until SetHardwareSystem, while ConnectLink, DisconnectLink and the status thread
        /// all dereference it, so SetHardwareSystem must come first.
        /// </summary>
        private N5101A_N5103A_HwSystem m_hwSystem;
        private bool m_isSimulated;
        private bool m_isPlaying;
        private int m_hdlcRate;
        private int m_ethernetPointer;
        private MarkerSource[] m_markers;
        /// <summary>
        /// The settings XML as of the last Reset, Export or Import; IsDirty compares against it.
        /// </summary>
        private string m_savedSettings;
        private Thread m_hwStatusThread;
        /// <summary>
        /// Unsignalled while the status thread runs; setting it ends the thread's wait loop.
        /// </summary>
        private ManualResetEvent m_stopHwStatus;

        #endregion

        public event MeasurementsStoppedEventHandler MeasurementsStoppedEvent;

        #region Construction

        public RETest()
        {
            m_linkController = new LinkController();
            m_downlinkModel = new DownlinkModel();
            m_downlinkController = new DownlinkController(m_downlinkModel);
            m_uplinkModel = new UplinkModel();
            m_uplinkController = new UplinkController(m_uplinkModel);
            m_tmModel = new TMModel();
            m_tmController = new TMController(m_tmModel);
            m_messageMonitorModel = new MessageMonitorModel();
            m_statusMonitorModel = new StatusMonitorModel();
            m_markers = new MarkerSource[2];
            m_stopHwStatus = new ManualResetEvent(false);
            // Set before Reset so the status monitor has a Link entry from the start. Reset then
            // fills Run and the part entries through the op-state setters.
            m_statusMonitorModel.SetStatus("Link", "Disconnected");
            // Reset also records the default settings as saved, so a new test is not dirty.
            Reset();
        }

        #endregion

        #region Parts

        public LinkController GetLinkController()
        {
            return m_linkController;
        }

        public DownlinkController GetDownlinkController()
        {
            return m_downlinkController;
        }

        public UplinkController GetUplinkController()
        {
            return m_uplinkController;
        }

        public TMController GetTMController()
        {
            return m_tmController;
        }

        public MessageMonitorModel GetMessageMonitorModel()
        {
            return m_messageMonitorModel;
        }

        public StatusMonitorModel GetStatusMonitorModel()
        {
            return m_statusMonitorModel;
        }

        public N5101A_N5103A_HwSystem GetHardwareSystem()
        {
            return m_hwSystem;
        }

        /// <summary>
        /// In kbit/s; 0 is off.
        /// </summary>
        public int HdlcRate
        {
            get { return m_hdlcRate; }
            set { m_hdlcRate = value; }
        }

        /// <summary>
        /// 0 is off; else 20 to 63.
        /// </summary>
        public int EthernetPointer
        {
            get { return m_ethernetPointer; }
            set { m_ethernetPointer = value; }
        }

        /// <summary>
        /// The array itself is returned, so callers change the markers by writing its elements.
        /// </summary>
        public MarkerSource[] Markers
        {
            get { return m_markers; }
        }

        public bool DownlinkOpState
        {
            get { return m_downlinkModel.OperatingState; }
            set
            {
                // The model raises its change event only when the value differs, but the run
                // status entries are updated either way.
                m_downlinkModel.OperatingState = value;
                UpdateRunStatus();
            }
        }

        public bool UplinkOpState
        {
            get { return m_uplinkModel.OperatingState; }
            set
            {
                m_uplinkModel.OperatingState = value;
                UpdateRunStatus();
            }
        }

        public bool TimingMeasurementOpState
        {
            get { return m_tmModel.OperatingState; }
            set
            {
                m_tmModel.OperatingState = value;
                UpdateRunStatus();
            }
        }

        #endregion

        #region Hardware

        /// <summary>
        /// A real system whose HgController does not open leaves the test simulated, and the
        /// component then reverts to simulated hardware.
        /// </summary>
        public void SetHardwareSystem(N5101A_N5103A_HwSystem system)
        {
            m_hwSystem = system;
            // Open is told whether the system is a simulation, and its result decides whether a
            // real system falls back to simulation.
            bool opened = system.GetHgController().Open(system.IsSimulation);
            // A real system that opens gives false here; a simulated system stays simulated
            // whether or not Open succeeds.
            m_isSimulated = system.IsSimulation || !opened;
            if (!opened)
                PostMessage(MessageType.Warning, "The instrument could not be opened, so the simulated hardware is used.");
            // Any status thread already running is replaced, so calling this twice still leaves
            // one poller.
            StartHwStatusThread();
        }

        public bool IsSimulated()
        {
            return m_isSimulated;
        }

        public void DisposeHwStatusThread()
        {
            if (m_hwStatusThread == null)
                return;
            // Setting the event ends the poller's 500 ms wait at once; Join then waits only for a
            // poll already in progress to finish.
            m_stopHwStatus.Set();
            m_hwStatusThread.Join();
            m_hwStatusThread = null;
        }

        #endregion

        #region Link, Run and Stop

        public void ConnectLink()
        {
            // The hardware call comes first, so if it throws, the controller and the status entry
            // keep their disconnected values.
            m_hwSystem.GetHgController().SetLink(m_linkController.Sfp, m_linkController.LineRate, true);
            m_linkController.IsConnected = true;
            m_statusMonitorModel.SetStatus("Link", "Connected, " + m_linkController);
            PostMessage(MessageType.Status, "Link connected");
        }

        /// <summary>
        /// A run is stopped with the link, and MeasurementsStoppedEvent tells of it.
        /// </summary>
        public void DisconnectLink()
        {
            m_hwSystem.GetHgController().SetLink(m_linkController.Sfp, m_linkController.LineRate, false);
            m_linkController.IsConnected = false;
            m_statusMonitorModel.SetStatus("Link", "Disconnected");
            PostMessage(MessageType.Status, "Link disconnected");
            // Only an active run is stopped, so disconnecting while stopped raises no
            // MeasurementsStoppedEvent. Stop posts its Stopped message after the Link disconnected
            // one.
            if (m_isPlaying)
            {
                Stop();
                if (MeasurementsStoppedEvent != null)
                    MeasurementsStoppedEvent(this, EventArgs.Empty);
            }
        }

        public bool IsLinkConnected()
        {
            return m_linkController.IsConnected;
        }

        public void Start()
        {
            // This is checked before anything is set, so a refused start changes no state.
            if (!IsLinkConnected())
                throw new ApplicationException("The link is not connected. Connect the link before running.");
            m_isPlaying = true;
            // The BER measurement plays only when the uplink's destination is BER; other
            // destinations leave it stopped.
            if (m_uplinkModel.DestinationType == DestinationTypeEnum.BER)
                m_uplinkController.GetBerController().Start();
            UpdateRunStatus();
            PostMessage(MessageType.Status, "Running");
        }

        public void Stop()
        {
            m_isPlaying = false;
            m_uplinkController.GetBerController().Stop();
            UpdateRunStatus();
            PostMessage(MessageType.Status, "Stopped");
        }

        public bool IsPlaying()
        {
            return m_isPlaying;
        }

        /// <summary>
        /// Logs the message, or warns when the channel is off.
        /// </summary>
        public void SendCMMessage(bool ethernet, string text)
        {
            string channel = ethernet ? "Ethernet" : "HDLC";
            // The channel sent on picks which setting is tested. With EthernetPointer 0, an
            // Ethernet send only warns; with HdlcRate 480, an HDLC send of "abc" logs 3 bytes.
            // Nothing here goes to the hardware; the only effect is a log message.
            if ((ethernet ? m_ethernetPointer : m_hdlcRate) == 0)
                PostMessage(MessageType.Warning, "The " + channel + " channel is off.");
            else
                PostMessage(MessageType.Information, "Sent " + Encoding.UTF8.GetByteCount(text) + " bytes on the " + channel + " channel.");
        }

        public void Exit()
        {
            // Stop runs before DisconnectLink, so m_isPlaying is already false there and Exit
            // raises no MeasurementsStoppedEvent. The status thread is joined last.
            Stop();
            DisconnectLink();
            DisposeHwStatusThread();
        }

        #endregion

        #region Settings

        /// <summary>
        /// True when the settings differ from those last loaded, saved or reset.
        /// </summary>
        public bool IsDirty()
        {
            // Comparing serialized text means any change that alters the written XML counts, and
            // changing a value then changing it back makes the settings not dirty again.
            return SettingsText() != m_savedSettings;
        }

        public void Reset()
        {
            m_linkController.LineRate = 2457.6;
            m_linkController.Sfp = 1;
            m_hdlcRate = 0;
            m_ethernetPointer = 0;
            // After a reset, only the row whose AxC number is 1 is enabled, and every row's gain
            // returns to 0 dB.
            foreach (DataRow row in m_downlinkModel.AxCTable.Rows)
            {
                row["Enabled"] = (int)row["AxC"] == 1;
                row["Gain (dB)"] = 0.0;
            }
            // These go through the properties, so each one also refreshes the run status entries.
            DownlinkOpState = false;
            UplinkOpState = false;
            TimingMeasurementOpState = false;
            m_uplinkModel.DestinationType = DestinationTypeEnum.BER;
            m_uplinkController.GetBerController().Pattern = BerPattern.PRBS15;
            m_markers[0] = MarkerSource.Off;
            m_markers[1] = MarkerSource.Off;
            // Recorded last, after every default is in place, so IsDirty is false right after
            // Reset.
            m_savedSettings = SettingsText();
        }

        public void Export(XmlWriter w)
        {
            WriteSettings(w);
            // The exported text becomes the saved baseline, so IsDirty stays false until the next
            // change.
            m_savedSettings = SettingsText();
        }

        /// <summary>
        /// Starts from the defaults and reads the parts' elements up to the end of the element
        /// that holds them.
        /// </summary>
        public void Import(XmlReader r)
        {
            // Reset runs first, so any element missing from the input keeps its default instead of
            // the previous value.
            Reset();
            // The loop runs while the reader stays at or below its starting depth. For example,
            // with the reader on the Link element at depth 2 inside a parent at depth 1, every
            // part element at depth 2 and the AxC children at depth 3 are read. The parent's end
            // tag at depth 1 then ends the loop and leaves the reader on it.
            for (int depth = r.Depth; r.Depth >= depth && !r.EOF; r.Read())
            {
                // Only element nodes carry settings; end tags, text and whitespace are passed
                // over.
                if (r.NodeType != XmlNodeType.Element)
                    continue;
                switch (r.Name)
                {
                    case "Link":
                        // XmlConvert reads the same invariant format that WriteSettings writes.
                        m_linkController.LineRate = XmlConvert.ToDouble(r.GetAttribute("LineRate"));
                        m_linkController.Sfp = XmlConvert.ToInt32(r.GetAttribute("Sfp"));
                        break;
                    case "CM":
                        m_hdlcRate = XmlConvert.ToInt32(r.GetAttribute("HdlcRate"));
                        m_ethernetPointer = XmlConvert.ToInt32(r.GetAttribute("EthernetPointer"));
                        break;
                    case "Downlink":
                        DownlinkOpState = XmlConvert.ToBoolean(r.GetAttribute("OperatingState"));
                        break;
                    case "AxC":
                        // AxC numbers are 1-based in the file and index the table's rows in order,
                        // so Number 1 is row 0; a number past the row count throws.
                        DataRow row = m_downlinkModel.AxCTable.Rows[XmlConvert.ToInt32(r.GetAttribute("Number")) - 1];
                        row["Enabled"] = XmlConvert.ToBoolean(r.GetAttribute("Enabled"));
                        row["Gain (dB)"] = XmlConvert.ToDouble(r.GetAttribute("Gain"));
                        break;
                    case "Uplink":
                        UplinkOpState = XmlConvert.ToBoolean(r.GetAttribute("OperatingState"));
                        // Enum.Parse takes the name that ToString wrote in WriteSettings, such as
                        // BER; an unknown name throws.
                        m_uplinkModel.DestinationType = (DestinationTypeEnum)Enum.Parse(typeof(DestinationTypeEnum), r.GetAttribute("DestinationType"));
                        break;
                    case "Ber":
                        m_uplinkController.GetBerController().Pattern = (BerPattern)Enum.Parse(typeof(BerPattern), r.GetAttribute("Pattern"));
                        break;
                    case "TimingMeasurement":
                        TimingMeasurementOpState = XmlConvert.ToBoolean(r.GetAttribute("OperatingState"));
                        break;
                    case "Markers":
                        m_markers[0] = (MarkerSource)Enum.Parse(typeof(MarkerSource), r.GetAttribute("Marker1"));
                        m_markers[1] = (MarkerSource)Enum.Parse(typeof(MarkerSource), r.GetAttribute("Marker2"));
                        break;
                }
            }
            // The loaded state becomes the baseline for IsDirty. Then the status thread is
            // restarted, which needs SetHardwareSystem to have run first.
            m_savedSettings = SettingsText();
            StartHwStatusThread();
        }

        #endregion

        #region Private Methods

        private void PostMessage(MessageType type, string text)
        {
            // Every message from this class carries the source RETest and the local time.
            m_messageMonitorModel.PostMessage(new Message("RETest", text, DateTime.Now, type));
        }

        /// <summary>
        /// A part plays while the test runs and the part's operating state is on.
        /// </summary>
        private void UpdateRunStatus()
        {
            // The status model ignores unchanged values, so calling this often refreshes only the
            // entries that moved.
            m_statusMonitorModel.SetStatus("Run", m_isPlaying ? "Running" : "Stopped");
            m_statusMonitorModel.SetStatus("Downlink", PartStatus(DownlinkOpState));
            m_statusMonitorModel.SetStatus("Uplink", PartStatus(UplinkOpState));
            m_statusMonitorModel.SetStatus("Timing Measurement", PartStatus(TimingMeasurementOpState));
        }

        private string PartStatus(bool operatingState)
        {
            // Running with only the uplink on gives Downlink Idle and Uplink Playing; while
            // stopped, every part is Idle.
            return m_isPlaying && operatingState ? "Playing" : "Idle";
        }

        private void StartHwStatusThread()
        {
            // Any earlier thread is stopped and joined first. The event is reset only after that,
            // since the join needs it signalled and a new thread would otherwise exit at once.
            DisposeHwStatusThread();
            m_stopHwStatus.Reset();
            m_hwStatusThread = new Thread(new ThreadStart(PollHwStatus));
            // A background thread does not keep the process alive if DisposeHwStatusThread is
            // never called.
            m_hwStatusThread.IsBackground = true;
            m_hwStatusThread.Start();
        }

        /// <summary>
        /// Reads the selected SFP's module and SERDES state about twice a second until
        /// DisposeHwStatusThread.
        /// </summary>
        private void PollHwStatus()
        {
            // The do-while polls once straight away, then waits up to 500 ms; WaitOne returns true
            // as soon as the stop event is set, which ends the loop.
            do
            {
                HgController hg = m_hwSystem.GetHgController();
                // The SFP is read again on each pass, so a change of the link's SFP shows on the
                // next poll.
                int sfp = m_linkController.Sfp;
                string status = "SFP " + sfp + (hg.GetSfpModule(sfp) != null ? ": module present" : ": no module") +
                                ", SERDES " + (hg.IsSerdesLocked(sfp) ? "locked" : "not locked");
                // This runs on the background thread, so status subscribers must marshal to their
                // UI thread, as MonitorForm does.
                m_statusMonitorModel.SetStatus("SFP/SERDES", status);
                m_linkController.SfpSerdesStatus = status;
            }
            while (!m_stopHwStatus.WaitOne(500));
        }

        private string SettingsText()
        {
            StringWriter text = new StringWriter();
            XmlWriterSettings settings = new XmlWriterSettings();
            // Fragment conformance allows several top-level elements without a root, matching the
            // sibling elements that WriteSettings writes.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            using (XmlWriter w = XmlWriter.Create(text, settings))
                WriteSettings(w);
            return text.ToString();
        }

        private void WriteSettings(XmlWriter w)
        {
            // Each element is opened by WriteStartElement and closed by the following
            // WriteEndElement; Downlink stays open until its AxC children are written.
            WriteStartElement(w, "Link", "LineRate", XmlConvert.ToString(m_linkController.LineRate),
                              "Sfp", XmlConvert.ToString(m_linkController.Sfp));
            w.WriteEndElement();
            WriteStartElement(w, "CM", "HdlcRate", XmlConvert.ToString(m_hdlcRate),
                              "EthernetPointer", XmlConvert.ToString(m_ethernetPointer));
            w.WriteEndElement();
            WriteStartElement(w, "Downlink", "OperatingState", XmlConvert.ToString(DownlinkOpState));
            foreach (DataRow row in m_downlinkModel.AxCTable.Rows)
            {
                WriteStartElement(w, "AxC", "Number", XmlConvert.ToString((int)row["AxC"]),
                                  "Enabled", XmlConvert.ToString((bool)row["Enabled"]),
                                  "Gain", XmlConvert.ToString((double)row["Gain (dB)"]));
                w.WriteEndElement();
            }
            w.WriteEndElement();
            WriteStartElement(w, "Uplink", "OperatingState", XmlConvert.ToString(UplinkOpState),
                              "DestinationType", m_uplinkModel.DestinationType.ToString());
            w.WriteEndElement();
            WriteStartElement(w, "Ber", "Pattern", m_uplinkController.GetBerController().Pattern.ToString());
            w.WriteEndElement();
            WriteStartElement(w, "TimingMeasurement", "OperatingState", XmlConvert.ToString(TimingMeasurementOpState));
            w.WriteEndElement();
            WriteStartElement(w, "Markers", "Marker1", m_markers[0].ToString(), "Marker2", m_markers[1].ToString());
            w.WriteEndElement();
        }

        /// <summary>
        /// Starts an element with attributes given as name, value, name, value...
        /// </summary>
        private static void WriteStartElement(XmlWriter w, string name, params string[] attributes)
        {
            w.WriteStartElement(name);
            // Attributes come in pairs: ("Pattern", "PRBS15") writes Pattern="PRBS15"; an odd
            // count throws on the last index.
            for (int i = 0; i < attributes.Length; i += 2)
                w.WriteAttributeString(attributes[i], attributes[i + 1]);
        }

        #endregion
    }
}
