// Stand-in for the host framework's main window: its menus, toolbar, tree, view panel, status bar,
// quick-setup list and hardware control, with the virtual members that a product's main form
// overrides, each called by this base at its moment.
#region Using Directives

using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

using Agilent.BasebandStudio.HwSystem;
using Agilent.BasebandStudio.Runtime;

#endregion

namespace Agilent.BasebandStudio.Framework
{
    public abstract class MainForm : Form
    {
        #region Data
        protected MenuItem fileMenuItem;
        protected MenuItem openWaveformMenuItem;
        protected MenuItem saveWaveformMenuItem;
        protected MenuItem controlMenuItem;
        protected MenuItem playMenuItem;
        protected MenuItem stopMenuItem;
        protected MenuItem sep2MenuItem;
        protected MenuItem updateHwMenuItem;
        protected MenuItem systemMenuItem;
        protected MenuItem runSystemWizardMenuItem;
        protected MenuItem toolsMenuItem;
        protected MenuItem optionsMenuItem;
        protected MenuItem helpContentsMenuItem;
        protected MenuItem helpIndexMenuItem;
        protected MenuItem helpSearchMenuItem;
        protected Panel toolbarPanel;
        protected ToolBar toolBar;
        protected ToolBarButton toolBarPlay;
        protected ToolBarButton toolBarStop;
        protected ToolBarButton toolBarUpdateHW;
        protected Panel mainPanel;
        protected TreeView treeView;
        protected Splitter splitter;
        protected Panel selectedTreeNodePanel;
        protected StatusBar statusBar;
        protected StatusBarPanel hwConnectionStatusBarPanel;
        protected StatusBarPanel applicationStatusBarPanel;
        protected StatusBarPanel errorStatusBarPanel;
        protected QuickSetupsUserControl m_quickSetupsUserControl;
        protected HardwareUserControl m_hardwareUserControl;
        private FrameworkModel m_model;
        #endregion

        #region Construction

        /// <summary>
        /// The model sets its first hardware system while it is created, before a derived form's
        /// fields exist, so OnHwSystemChanged is hooked up only after that.
        /// </summary>
        protected MainForm()
        {
            fileMenuItem = new MenuItem("&File");
            openWaveformMenuItem = new MenuItem("Open &Waveform...");
            saveWaveformMenuItem = new MenuItem("Save W&aveform...");
            fileMenuItem.MenuItems.AddRange(new MenuItem[] {
                new MenuItem("&Open Settings...", new EventHandler(openSettingsMenuItem_Click)),
                new MenuItem("&Save Settings...", new EventHandler(saveSettingsMenuItem_Click)),
                new MenuItem("&Reset", new EventHandler(resetMenuItem_Click)),
                openWaveformMenuItem, saveWaveformMenuItem,
                new MenuItem("-"),
                new MenuItem("E&xit", new EventHandler(exitMenuItem_Click)) });
            playMenuItem = new MenuItem("&Play", new EventHandler(playMenuItem_Click));
            stopMenuItem = new MenuItem("&Stop", new EventHandler(stopMenuItem_Click));
            sep2MenuItem = new MenuItem("-");
            updateHwMenuItem = new MenuItem("&Update Hardware");
            controlMenuItem = new MenuItem("&Control", new MenuItem[] { playMenuItem, stopMenuItem, sep2MenuItem, updateHwMenuItem });
            runSystemWizardMenuItem = new MenuItem("Run System &Wizard...");
            systemMenuItem = new MenuItem("&System", new MenuItem[] {
                new MenuItem("Change &Hardware Connections...", new EventHandler(changeHwMenuItem_Click)),
                runSystemWizardMenuItem });
            optionsMenuItem = new MenuItem("&Options...", new EventHandler(optionsMenuItem_Click));
            toolsMenuItem = new MenuItem("&Tools", new MenuItem[] { optionsMenuItem });
            helpContentsMenuItem = new MenuItem("&Contents");
            helpIndexMenuItem = new MenuItem("&Index");
            helpSearchMenuItem = new MenuItem("&Search");
            Menu = new MainMenu(new MenuItem[] { fileMenuItem, controlMenuItem, systemMenuItem, toolsMenuItem,
                new MenuItem("&Help", new MenuItem[] { helpContentsMenuItem, helpIndexMenuItem, helpSearchMenuItem,
                    new MenuItem("&About...", new EventHandler(aboutMenuItem_Click)) }) });

            toolBarPlay = new ToolBarButton("Run");
            toolBarPlay.ToolTipText = "Play";
            toolBarStop = new ToolBarButton("Stop");
            toolBarUpdateHW = new ToolBarButton("Update HW");
            toolBar = new ToolBar();
            toolBar.Appearance = ToolBarAppearance.Flat;
            toolBar.TextAlign = ToolBarTextAlign.Right;
            toolBar.Buttons.AddRange(new ToolBarButton[] { toolBarPlay, toolBarStop, toolBarUpdateHW });
            toolBar.ButtonClick += new ToolBarButtonClickEventHandler(toolBar_ButtonClick);
            toolbarPanel = new Panel();
            toolbarPanel.Dock = DockStyle.Top;
            toolbarPanel.Height = 30;
            toolbarPanel.Controls.Add(toolBar);

            hwConnectionStatusBarPanel = new StatusBarPanel();
            hwConnectionStatusBarPanel.AutoSize = StatusBarPanelAutoSize.Contents;
            applicationStatusBarPanel = new StatusBarPanel();
            applicationStatusBarPanel.AutoSize = StatusBarPanelAutoSize.Spring;
            errorStatusBarPanel = new StatusBarPanel();
            statusBar = new StatusBar();
            statusBar.ShowPanels = true;
            statusBar.Panels.AddRange(new StatusBarPanel[] { hwConnectionStatusBarPanel, applicationStatusBarPanel, errorStatusBarPanel });

            GUIContext.Owner = this;
            ApplicationStatusSink.Panel = applicationStatusBarPanel;
            m_model = CreateModel();

            treeView = new TreeView();
            treeView.Dock = DockStyle.Left;
            treeView.Width = 220;
            treeView.HideSelection = false;
            treeView.Nodes.AddRange(m_model.GetCurrentComponent().GetNodes());
            treeView.ExpandAll();
            treeView.AfterSelect += new TreeViewEventHandler(treeView_AfterSelect);
            splitter = new Splitter();
            selectedTreeNodePanel = new Panel();
            selectedTreeNodePanel.Dock = DockStyle.Fill;
            m_quickSetupsUserControl = new QuickSetupsUserControl(this);
            m_quickSetupsUserControl.Dock = DockStyle.Bottom;
            m_hardwareUserControl = new HardwareUserControl(m_model);
            m_hardwareUserControl.Dock = DockStyle.Fill;
            mainPanel = new Panel();
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Controls.AddRange(new Control[] { selectedTreeNodePanel, splitter, treeView, m_quickSetupsUserControl });

            Controls.AddRange(new Control[] { mainPanel, toolbarPanel, statusBar });
            Text = m_model.ApplicationName;
            ShowHwSystem();
            m_model.HwSystemChanged += new EventHandler(OnHwSystemChanged);
        }

        protected abstract FrameworkModel CreateModel();

        #endregion

        #region Members for derived forms

        public FrameworkModel GetModel()
        {
            return m_model;
        }

        protected ImageList AdditionalImageList
        {
            set { toolBar.ImageList = value; }
        }

        protected virtual string OpenSettingsFileDialogFilter
        {
            get { return "All files (*.*)|*.*"; }
        }

        protected virtual string SaveSettingsFileDialogFilter
        {
            get { return "All files (*.*)|*.*"; }
        }

        protected virtual bool ProceedWithQuickSetup()
        {
            return true;
        }

        protected virtual bool ProceedWithSettingsFile()
        {
            return true;
        }

        protected virtual void OnOpenQuickSetupBegin(string quickSetupName)
        {
            ApplicationStatusSink.Report("Quick setup: " + quickSetupName);
        }

        protected virtual void OnHwSystemChanged(object sender, EventArgs e)
        {
            ShowHwSystem();
        }

        /// <summary>
        /// Runs the current component. An ApplicationException says why it cannot run: it is
        /// shown, then passed on.
        /// </summary>
        protected virtual void playMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                m_model.GetCurrentComponent().Start();
            }
            catch (ApplicationException ex)
            {
                MessageBox.Show(this, ex.Message, "Run", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                throw;
            }
        }

        protected virtual void stopMenuItem_Click(object sender, EventArgs e)
        {
            m_model.GetCurrentComponent().Stop();
        }

        protected virtual void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button == toolBarPlay)
                playMenuItem_Click(sender, e);
            else if (e.Button == toolBarStop)
                stopMenuItem_Click(sender, e);
        }

        protected virtual void changeHwMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens a file of the QuickSetups folder beside the program.
        /// </summary>
        public void OpenQuickSetup(string quickSetupName)
        {
            if (!ProceedWithQuickSetup())
                return;
            OnOpenQuickSetupBegin(quickSetupName);
            ImportSettings(Path.Combine(QuickSetupsUserControl.Folder, quickSetupName));
        }

        #endregion

        #region Private Methods

        private void ShowHwSystem()
        {
            Base_HwSystem system = m_model.GetCurrentHwSystem();
            hwConnectionStatusBarPanel.Text = (system.IsSimulation ? "Simulated " : "") + system.GetType().Name;
            m_hardwareUserControl.EnableSelfTestsButton = !system.IsSimulation;
            m_hardwareUserControl.EnableTestIOConnectionsButton = !system.IsSimulation;
            m_hardwareUserControl.RefreshPropertyGrid();
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            Control view = e.Node is InstrumentTreeNode ? m_hardwareUserControl : ((FrameworkTreeNodeBase)e.Node).View;
            view.Dock = DockStyle.Fill;
            selectedTreeNodePanel.Controls.Clear();
            selectedTreeNodePanel.Controls.Add(view);
        }

        private void ImportSettings(string fileName)
        {
            using (XmlReader r = XmlReader.Create(fileName))
                m_model.GetCurrentComponent().Import(r);
        }

        private void openSettingsMenuItem_Click(object sender, EventArgs e)
        {
            if (!ProceedWithSettingsFile())
                return;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = OpenSettingsFileDialogFilter;
            if (dialog.ShowDialog(this) == DialogResult.OK)
                ImportSettings(dialog.FileName);
        }

        /// <summary>
        /// Returns false when the user cancels the file dialog.
        /// </summary>
        private bool SaveSettings()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = SaveSettingsFileDialogFilter;
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return false;
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter w = XmlWriter.Create(dialog.FileName, settings))
                m_model.GetCurrentComponent().Export(w);
            return true;
        }

        private void saveSettingsMenuItem_Click(object sender, EventArgs e)
        {
            SaveSettings();
        }

        private void resetMenuItem_Click(object sender, EventArgs e)
        {
            m_model.GetCurrentComponent().Reset();
        }

        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Changed settings are offered for saving before the component exits.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (m_model.GetCurrentComponent().IsDirty)
            {
                DialogResult answer = MessageBox.Show(this, "The settings have changed. Save them?", "Exit",
                                                      MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (answer == DialogResult.Cancel || (answer == DialogResult.Yes && !SaveSettings()))
                {
                    e.Cancel = true;
                    return;
                }
            }
            m_model.GetCurrentComponent().Exit();
            base.OnFormClosing(e);
        }

        private void optionsMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this, "There are no options to set.", "Options");
        }

        private void aboutMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this, m_model.ApplicationName + "\r\nVersion " + m_model.ApplicationVersion +
                            "\r\nReleased " + m_model.ApplicationReleaseDate +
                            "\r\nCopyright " + m_model.ApplicationCopyrightYear, "About");
        }

        #endregion
    }

    /// <summary>
    /// The list of quick setups: the files of the QuickSetups folder beside the program. A double
    /// click opens one.
    /// </summary>
    public class QuickSetupsUserControl : UserControl
    {
        private MainForm m_mainForm;
        private ListBox m_listBox;

        public static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuickSetups");

        public QuickSetupsUserControl(MainForm mainForm)
        {
            m_mainForm = mainForm;
            m_listBox = new ListBox();
            m_listBox.Dock = DockStyle.Fill;
            foreach (string file in Directory.GetFiles(Folder))
                m_listBox.Items.Add(Path.GetFileName(file));
            m_listBox.DoubleClick += new EventHandler(OnListBoxDoubleClick);
            Label caption = new Label();
            caption.Text = "Quick Setups (double-click to open)";
            caption.Dock = DockStyle.Top;
            Controls.AddRange(new Control[] { m_listBox, caption });
            Height = 90;
        }

        private void OnListBoxDoubleClick(object sender, EventArgs e)
        {
            if (m_listBox.SelectedItem != null)
                m_mainForm.OpenQuickSetup((string)m_listBox.SelectedItem);
        }
    }

    /// <summary>
    /// Shows the hardware system's property bag, with Run Self-Tests, Test I/O Connections and the
    /// buttons that a product adds.
    /// </summary>
    public class HardwareUserControl : UserControl
    {
        private FrameworkModel m_model;
        private ToolBar m_toolBar;
        private ToolBarButton m_selfTestsButton;
        private ToolBarButton m_testIOConnectionsButton;
        private PropertyGrid m_propertyGrid;

        public HardwareUserControl(FrameworkModel model)
        {
            m_model = model;
            m_selfTestsButton = new ToolBarButton("Run Self-Tests");
            m_testIOConnectionsButton = new ToolBarButton("Test I/O Connections");
            m_toolBar = new ToolBar();
            m_toolBar.Appearance = ToolBarAppearance.Flat;
            m_toolBar.TextAlign = ToolBarTextAlign.Right;
            m_toolBar.Buttons.AddRange(new ToolBarButton[] { m_selfTestsButton, m_testIOConnectionsButton });
            m_toolBar.ButtonClick += new ToolBarButtonClickEventHandler(OnToolBarButtonClick);
            m_propertyGrid = new PropertyGrid();
            m_propertyGrid.Dock = DockStyle.Fill;
            m_propertyGrid.ToolbarVisible = false;
            Controls.AddRange(new Control[] { m_propertyGrid, m_toolBar });
        }

        public bool EnableSelfTestsButton
        {
            set { m_selfTestsButton.Enabled = value; }
        }

        public bool EnableTestIOConnectionsButton
        {
            set { m_testIOConnectionsButton.Enabled = value; }
        }

        /// <summary>
        /// The handler is kept in the button's Tag and called when the button is clicked.
        /// </summary>
        public void AddToolBarButton(ToolBarButton button, ToolBarButtonClickEventHandler handler)
        {
            button.Tag = handler;
            m_toolBar.Buttons.Add(button);
        }

        public void RefreshPropertyGrid()
        {
            m_propertyGrid.SelectedObject = m_model.GetCurrentHwSystem().SystemDetailsAsPropertyBag;
            m_propertyGrid.Refresh();
        }

        private void OnToolBarButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button == m_selfTestsButton)
                m_model.RunSelfTestsWithProgressForm();
            else if (e.Button == m_testIOConnectionsButton)
                m_model.TestIOConnectionsWithProgressForm();
            else
                ((ToolBarButtonClickEventHandler)e.Button.Tag)(sender, e);
        }
    }
}
