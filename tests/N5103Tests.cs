/*
 * These xUnit tests build the N5103 main form as the running program would and take the model's
 * current component. They also reach the component's private RETest through reflection, then drive
 * the component through its methods, menus, toolbar buttons, tree views and grids. Each test gets
 * a fresh form from the constructor and ends in Dispose, which resets the thread culture and exits
 * the component. The helpers find views by child-index paths below the second tree node, and find
 * buttons and menu items by their text, so the assertions depend on control order and on the
 * strings shown. Test parallelization is turned off for the assembly, so tests that scan
 * Application.OpenForms or answer modal boxes never run side by side.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

using Agilent.BasebandStudio.Framework;
using Agilent.BasebandStudio.HwSystem;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Cpri;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.HardwareSystem;
using Agilent.BasebandStudio.N5103.Uplink;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.BasebandStudio.N5103.Tests
{
    /// <summary>
    /// Each test starts the program's main form, as Main does, and drives its component.
    /// </summary>
    public class N5103Tests : IDisposable
    {
        /// <summary>
        /// Built fresh for each test; the helpers index its Controls and Menu by position.
        /// </summary>
        private N5103MainForm m_form;
        /// <summary>
        /// The component the model reports as current right after the form is built; the cast
        /// assumes it is an N5103Component.
        /// </summary>
        private N5103Component m_component;
        /// <summary>
        /// Gives the tests the status and message monitor models and the link, uplink and downlink
        /// controllers that the component keeps private.
        /// </summary>
        private RETest m_reTest;
        /// <summary>
        /// Root of every View path; the first test checks that it is the tree view's second root
        /// node.
        /// </summary>
        private TreeNode m_cpri;

        public N5103Tests()
        {
            m_form = new N5103MainForm();
            m_component = (N5103Component)m_form.GetModel().GetCurrentComponent();
            // If the private field is renamed, GetField returns null and GetValue throws, so the
            // constructor of every test fails.
            m_reTest = (RETest)typeof(N5103Component).GetField("m_reTest", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_component);
            m_cpri = m_component.GetNodes()[1];
        }

        public void Dispose()
        {
            // One test switches the thread to de-DE; resetting here keeps that culture out of
            // later tests that run on the same thread.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // The component is exited before the form that owns it is disposed.
            m_component.Exit();
            m_form.Dispose();
        }

        #region Helpers

        /// <summary>
        /// The view of the node at this path below the CPRI node.
        /// </summary>
        private Control View(params int[] path)
        {
            // An empty path returns the CPRI node's own view; View(2, 0), for example, walks to
            // Nodes[2].Nodes[0], the Bit Error Rate Measurement node.
            TreeNode node = m_cpri;
            foreach (int child in path)
                node = node.Nodes[child];
            // Throws InvalidCastException if a node on the path is not a FrameworkTreeNodeBase.
            return ((FrameworkTreeNodeBase)node).View;
        }

        /// <summary>
        /// The texts of a view's controls, and of a toolbar's buttons.
        /// </summary>
        private static string Shown(Control view)
        {
            // Each control adds its text, then "|" if enabled or " (disabled)|" if not: an enabled
            // "SFP" label followed by a disabled "1" gives "SFP|1 (disabled)|". A control with
            // empty text still adds its separator, which is where the "||" in some assertions
            // comes from.
            string text = "";
            foreach (Control control in view.Controls)
                text += control.Text + (control.Enabled ? "|" : " (disabled)|");
            return text;
        }

        private ToolBarButton Button(string toolTip)
        {
            // The main toolbar is the first child of the form's second control; returns null when
            // no tooltip matches, so a caller reading Enabled or Pushed would then throw.
            foreach (ToolBarButton button in ((ToolBar)m_form.Controls[1].Controls[0]).Buttons)
                if (button.ToolTipText == toolTip)
                    return button;
            return null;
        }

        private MenuItem ControlMenu(string text)
        {
            // Matches the exact item text of the second top-level menu, mnemonic ampersand
            // included, which is why callers ask for "&Stop".
            foreach (MenuItem item in m_form.Menu.MenuItems[1].MenuItems)
                if (item.Text == text)
                    return item;
            return null;
        }

        private string Export()
        {
            // Disposing the XmlWriter at the end of the using block flushes it, so ToString sees
            // the complete document.
            StringWriter text = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(text))
                m_component.Export(w);
            return text.ToString();
        }

        private void Import(string settings)
        {
            // Takes the text produced by Export, allowing exact save-and-restore round trips.
            using (XmlReader r = XmlReader.Create(new StringReader(settings)))
                m_component.Import(r);
        }

        private void WaitForStatus(string name, string value)
        {
            // Polls up to 40 times at 100 ms, about four seconds, because the status value can
            // change after the triggering call returns; the final assertion is a substring check
            // and reports the last value if the text never appears.
            for (int i = 0; i < 40 && !m_reTest.GetStatusMonitorModel().Values[name].Contains(value); i++)
                Thread.Sleep(100);
            Assert.Contains(value, m_reTest.GetStatusMonitorModel().Values[name]);
        }

        private string LastMessage()
        {
            // The newest entry in the message monitor; the helper assumes at least one message has
            // been logged.
            return m_reTest.GetMessageMonitorModel().Messages[m_reTest.GetMessageMonitorModel().Messages.Count - 1].MessageText;
        }

        #endregion

        [Fact]
        public void ProgramShowsComponentTreeOnSimulatedHardware()
        {
            // The component tree is the third child of the form's first control.
            TreeView tree = (TreeView)m_form.Controls[0].Controls[2];
            Assert.IsType<InstrumentTreeNode>(tree.Nodes[0]);
            Assert.Same(m_cpri, tree.Nodes[1]);
            Assert.Equal("C&M Downlink Uplink Markers Timing Measurement",
                         string.Join(" ", new string[] { m_cpri.Nodes[0].Text, m_cpri.Nodes[1].Text, m_cpri.Nodes[2].Text, m_cpri.Nodes[3].Text, m_cpri.Nodes[4].Text }));
            Assert.Equal("Bit Error Rate Measurement", m_cpri.Nodes[2].Nodes[0].Text);
            Assert.Equal("Agilent Baseband Studio for CPRI RE Test", m_form.Text);
            Assert.Equal("1.3.6.0", m_form.GetModel().ApplicationVersion);
            // The tests run on simulated hardware, so connecting the link can lock SERDES without
            // an instrument.
            Assert.True(m_form.GetModel().GetCurrentHwSystem().IsSimulation);
            Assert.Equal(10, ((ToolBar)m_form.Controls[1].Controls[0]).Buttons.Count);
            Assert.Equal("Connect Link", m_form.Menu.MenuItems[1].MenuItems[0].Text);
        }

        [Fact]
        public void ConnectedLinkBlocksLinkParameters()
        {
            m_component.ConnectLink();
            // While the link is connected, the line rate and SFP fields, and the matching pair on
            // the C&M view, show as disabled.
            Assert.Contains("2457.6 (disabled)|SFP|1 (disabled)|", Shown(View()));
            Assert.Contains("0 (disabled)|Ethernet pointer (0 = off)|0 (disabled)|", Shown(View(0)));
            WaitForStatus("SFP/SERDES", "SFP 1: module present, SERDES locked");
            m_component.DisconnectLink();
            // Disconnecting enables the same fields again.
            Assert.Contains("2457.6|SFP|1|", Shown(View()));
            Assert.Contains("0|Ethernet pointer (0 = off)|0|", Shown(View(0)));
            WaitForStatus("SFP/SERDES", "SERDES not locked");
        }

        [Fact]
        public void RunNeedsTheLinkAndStopStops()
        {
            // Starting before the link is connected throws ApplicationException.
            Assert.Throws<ApplicationException>(new Action(m_component.Start));
            m_component.ConnectLink();
            // Running from the menu also disables the Run toolbar button, so menu and toolbar
            // share one run state.
            ControlMenu("Run").PerformClick();
            Assert.True(m_reTest.IsPlaying());
            Assert.False(Button("Run").Enabled);
            Assert.Equal("Running", m_reTest.GetStatusMonitorModel().Values["Run"]);
            ControlMenu("&Stop").PerformClick();
            Assert.False(m_reTest.IsPlaying());
            Assert.True(Button("Run").Enabled);
            Assert.Equal("Stopped", LastMessage());
        }

        [Fact]
        public void DisconnectDuringRunPutsRunAndStopBackToIdle()
        {
            m_component.ConnectLink();
            ControlMenu("Run").PerformClick();
            // Disconnecting mid-run stops playback and puts Run and Stop back into their idle
            // states without an explicit Stop.
            m_component.DisconnectLink();
            Assert.False(m_reTest.IsPlaying());
            Assert.True(Button("Run").Enabled);
            Assert.False(ControlMenu("&Stop").Enabled);
        }

        [Fact]
        public void OperatingStateButtonsFollowTheComponent()
        {
            // Setting operating states in code pushes the matching toolbar buttons.
            m_component.DownlinkOpState = true;
            m_component.TimingMeasurementOpState = true;
            Assert.True(Button("Downlink Operating State").Pushed);
            Assert.True(Button("Timing Measurement Operating State").Pushed);
            m_component.ConnectLink();
            m_component.Start();
            // Switching one operating state off while running idles only that part; Downlink keeps
            // Playing.
            m_component.TimingMeasurementOpState = false;
            Assert.Equal("Playing", m_reTest.GetStatusMonitorModel().Values["Downlink"]);
            Assert.Equal("Idle", m_reTest.GetStatusMonitorModel().Values["Timing Measurement"]);
            m_component.Stop();
            Assert.Equal("Idle", m_reTest.GetStatusMonitorModel().Values["Downlink"]);
            m_component.DisconnectLink();
            // Reset clears the operating states, and their toolbar buttons pop back up.
            m_component.Reset();
            Assert.False(Button("Downlink Operating State").Pushed);
        }

        [Fact]
        public void SavedSettingsRestoreEveryChangedValueInAnyCulture()
        {
            // German formatting uses a decimal comma: the export must still write "614.4" while
            // the view shows "614,4".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            m_reTest.GetLinkController().LineRate = 614.4;
            m_reTest.HdlcRate = 480;
            m_reTest.Markers[1] = MarkerSource.RadioFrame;
            m_reTest.GetUplinkController().DestinationType = DestinationTypeEnum.None;
            m_component.UplinkOpState = true;
            ((Agilent.BasebandStudio.N5103.Downlink.DownlinkModel)m_reTest.GetDownlinkController().ControllerModel).AxCTable.Rows[3]["Gain (dB)"] = -1.5;
            // Each of the changes above marks the component dirty; exporting clears the flag.
            Assert.True(m_component.IsDirty);
            string saved = Export();
            Assert.False(m_component.IsDirty);
            Assert.Contains("<N5103Component Name=\"N5103 Component\" Version=\"1.0.0.0\"><Link LineRate=\"614.4\" Sfp=\"1\" />", saved);
            m_component.Reset();
            Assert.NotEqual(saved, Export());
            // Importing the saved text must reproduce the export exactly, toolbar state and view
            // text included.
            Import(saved);
            Assert.Equal(saved, Export());
            Assert.True(Button("Uplink Operating State").Pushed);
            Assert.Contains("SFP 1, 614,4 Mbit/s", Shown(View(4)));
        }

        [Fact]
        public void QuickSetupLoadsAndResetRestoresDefaults()
        {
            string defaults = Export();
            // Loading a quick setup leaves the component clean rather than dirty.
            m_form.OpenQuickSetup("SFP 2 at 3072 Mbit-s with BER.cpri");
            Assert.Contains("SFP 2, 3072 Mbit/s", Shown(View(3)));
            Assert.Contains("SFP-850-SR", Shown(View()));
            Assert.True(Button("Downlink Operating State").Pushed);
            Assert.False(m_component.IsDirty);
            m_component.ConnectLink();
            WaitForStatus("SFP/SERDES", "SFP 2: module present, SERDES locked");
            m_component.DisconnectLink();
            m_component.Reset();
            // Reset returns the export to exactly what it was before the quick setup was loaded.
            Assert.Equal(defaults, Export());
            Assert.Equal("Marker 1|Off|Marker 2|Off|Link|SFP 1, 2457.6 Mbit/s|", Shown(View(3)));
        }

        [Fact]
        public void MessagesAreLoggedAndCMSendsOnlyWhileRunning()
        {
            // Both send buttons stay disabled until a run starts.
            Assert.Contains("Send HDLC (disabled)||Send Ethernet (disabled)|", Shown(View(0)));
            m_reTest.HdlcRate = 240;
            m_component.ConnectLink();
            m_component.Start();
            // Controls[5] is the message box and Controls[7] the HDLC send button; "hello" gives
            // the 5 bytes reported.
            View(0).Controls[5].Text = "hello";
            ((Button)View(0).Controls[7]).PerformClick();
            Assert.Equal("Sent 5 bytes on the HDLC channel.", LastMessage());
            m_component.Stop();
            Assert.Contains("Send HDLC (disabled)||Send Ethernet (disabled)|", Shown(View(0)));
            // The first logged message is a Status message.
            Assert.Equal(MessageType.Status, m_reTest.GetMessageMonitorModel().Messages[0].MessageType);
        }

        [Fact]
        public void SendingOnAChannelThatIsOffWarns()
        {
            // A standalone RETest, not attached to the form; sending on it logs a Warning as its
            // first message.
            RETest reTest = new RETest();
            reTest.SendCMMessage(true, "hello");
            Assert.Equal(MessageType.Warning, reTest.GetMessageMonitorModel().Messages[0].MessageType);
        }

        [Fact]
        public void DownlinkEditBeingTypedIsSavedAndTableLocksWhileRunning()
        {
            // The form is shown so that the grid exists on screen and can enter edit mode.
            m_form.Show();
            ((TreeView)m_form.Controls[0].Controls[2]).SelectedNode = m_cpri.Nodes[1];
            DataGridView table = (DataGridView)View(1).Controls[3];
            // Row 1 is the AxC numbered 2, as the expected export shows.
            table.CurrentCell = table.Rows[1].Cells[2];
            table.BeginEdit(true);
            // The typed value is never committed, yet Export already includes it.
            table.EditingControl.Text = "3.5";
            Assert.Contains("<AxC Number=\"2\" Enabled=\"false\" Gain=\"3.5\" />", Export());
            m_component.ConnectLink();
            m_component.Start();
            // Starting a run makes the AxC table read-only.
            Assert.True(table.ReadOnly);
        }

        [Fact]
        public void BerViewFollowsUplinkRunOnlyWithBerDestination()
        {
            m_component.UplinkOpState = true;
            m_component.ConnectLink();
            m_component.Start();
            // With Uplink on and BER as the destination, the BER view shows Measuring and the BER
            // control is disabled.
            Assert.Contains("Measuring", Shown(View(2, 0)));
            Assert.Contains("BER (disabled)", Shown(View(2)));
            m_component.UplinkOpState = false;
            Assert.Contains("Stopped", Shown(View(2, 0)));
            m_component.Stop();
            // With destination None, a new uplink run leaves the BER view at Stopped.
            m_reTest.GetUplinkController().DestinationType = DestinationTypeEnum.None;
            m_component.UplinkOpState = true;
            m_component.Start();
            Assert.Contains("Stopped", Shown(View(2, 0)));
        }

        [Fact]
        public void SfpButtonsFillPropertyGridAndReopenSfpForm()
        {
            m_form.Show();
            TreeView tree = (TreeView)m_form.Controls[0].Controls[2];
            tree.SelectedNode = tree.Nodes[0];
            // The hardware view's toolbar sits four levels down; its buttons 2 and 3 keep their
            // handlers in Tag, which the test calls directly instead of clicking.
            ToolBar tools = (ToolBar)m_form.Controls[0].Controls[0].Controls[0].Controls[1];
            ToolBarButtonClickEventArgs refresh = new ToolBarButtonClickEventArgs(tools.Buttons[2]);
            ToolBarButtonClickEventArgs more = new ToolBarButtonClickEventArgs(tools.Buttons[3]);
            ((ToolBarButtonClickEventHandler)refresh.Button.Tag)(tools, refresh);
            N5101A_N5103A_HwSystem_PropertyBag bag = (N5101A_N5103A_HwSystem_PropertyBag)m_form.GetModel().GetCurrentHwSystem().SystemDetailsAsPropertyBag;
            Assert.Equal("SIMULATED SFP-1310-LR, 1310 nm", bag.Sfp1);
            ((ToolBarButtonClickEventHandler)more.Button.Tag)(tools, more);
            SFPForm sfpForm = null;
            // Scans the open forms for the SFP form; if several were open, the last one found
            // would win.
            foreach (Form form in Application.OpenForms)
                if (form is SFPForm)
                    sfpForm = (SFPForm)form;
            // Closing only hides the form: the next "more" call shows the same instance again.
            sfpForm.Close();
            Assert.False(sfpForm.Visible);
            ((ToolBarButtonClickEventHandler)more.Button.Tag)(tools, more);
            Assert.True(sfpForm.Visible);
            Assert.Equal("850", sfpForm.Grid.Items[3].SubItems[2].Text);
        }

        [Fact]
        public void NewSimulatedHardwareReachesRETest()
        {
            // A new simulated system, created with the flag that the next test passes as false.
            Base_HwSystem system = Base_HwSystem.Create(typeof(N5101A_N5103A_HwSystem), true);
            m_component.CancelHwStatusThread();
            m_form.GetModel().SetCurrentHwSystem("CPRI RE Test", system);
            Assert.Same(system, m_reTest.GetHardwareSystem());
            m_component.ConnectLink();
            WaitForStatus("SFP/SERDES", "SERDES locked");
            // With the link connected on the new system, this menu item is disabled.
            Assert.False(m_form.Menu.MenuItems[3].MenuItems[0].Enabled);
        }

        [Fact]
        public void RealHardwareThatDoesNotOpenRevertsToSimulated()
        {
            // The warning box is answered as a user would.
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
            // A Windows Forms timer ticks on the UI message loop, which the modal warning box
            // keeps pumping while SetCurrentHwSystem waits on it.
            answer.Interval = 300;
            answer.Tick += new EventHandler(OnAnswerTick);
            answer.Start();
            m_form.GetModel().SetCurrentHwSystem("CPRI RE Test", Base_HwSystem.Create(typeof(N5101A_N5103A_HwSystem), false));
            // Disposing the timer stops any further ticks once the call has returned.
            answer.Dispose();
            Assert.Equal(MessageType.Warning, m_reTest.GetMessageMonitorModel().Messages[0].MessageType);
            // When the real hardware fails to open, the model falls back to a simulated system,
            // and RETest receives that same system.
            Assert.True(m_form.GetModel().GetCurrentHwSystem().IsSimulation);
            Assert.Same(m_form.GetModel().GetCurrentHwSystem(), m_reTest.GetHardwareSystem());
        }

        private void OnAnswerTick(object sender, EventArgs e)
        {
            // Closes the first modal form it finds and returns, so each tick closes at most one
            // box; with none open, it waits for the next tick.
            foreach (Form form in Application.OpenForms)
                if (form.Modal)
                {
                    form.Close();
                    return;
                }
        }
    }
}
