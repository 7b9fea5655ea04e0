/*
 * Builds the main window of a hardware test application on top of the framework's MainForm and
 * sends most user actions to the single N5103Component that N5103Model creates. Toolbar buttons
 * and menu items start or stop runs, connect or disconnect the link, switch three operating
 * states, and open the status, message and SFP detail windows; every handler fetches the component
 * through GetModel().GetCurrentComponent(). Component events flow back the other way, keeping the
 * toggle buttons and the run controls in step with the hardware. Main allows only one running
 * instance by bringing an existing window forward. Link state and simulation mode together decide
 * which self-test controls are enabled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

using Agilent.BasebandStudio.Framework;
using Agilent.BasebandStudio.HwSystem;
using Agilent.BasebandStudio.N5103.CommonUtilities;
using Agilent.BasebandStudio.N5103.Hardware;

namespace Agilent.BasebandStudio.N5103
{
	public class N5103MainForm : MainForm
	{
		/// <summary>
		/// Win32 user32 entry points that Main uses to find and raise the window of an instance
		/// that is already running.
		/// </summary>
		internal class WinAPI
		{
			[ DllImport( "user32.dll",EntryPoint="BringWindowToTop" ,CharSet=CharSet.Auto)]
			public static extern bool BringWindowToTop(IntPtr hWnd); 

			[ DllImport( "user32.dll",EntryPoint="ShowWindow" ,CharSet=CharSet.Auto)]
			public static extern bool ShowWindow(IntPtr hWnd, int command); 

			[ DllImport( "user32.dll",EntryPoint="IsIconic" ,CharSet=CharSet.Auto)]
			public static extern bool IsIconic(IntPtr hWnd); 

			[ DllImport( "user32.dll",EntryPoint="IsWindow" ,CharSet=CharSet.Auto)]
			public static extern bool IsWindow(IntPtr hWnd); 
        
			[ DllImport( "user32.dll",EntryPoint="SetActiveWindow" ,CharSet=CharSet.Auto)]
			public static extern bool SetActiveWindow(IntPtr hWnd); 

			[ DllImport( "user32.dll",EntryPoint="GetActiveWindow" ,CharSet=CharSet.Auto)]
			public static extern IntPtr GetActiveWindow(); 
        
			[ DllImport( "user32.dll",EntryPoint="SwitchToThisWindow" ,CharSet=CharSet.Auto)]
			public static extern void SwitchToThisWindow(IntPtr hWnd, bool tab); 
		}

		#region Private member variables
		private ImageList pvImageList;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBarButton connectLinkButton;
		private System.Windows.Forms.ToolBarButton disconnectLinkButton;
		private System.Windows.Forms.ToolBarButton downlinkButton;
		private System.Windows.Forms.ToolBarButton uplinkButton;
        private System.Windows.Forms.ToolBarButton tmButton;
		private System.Windows.Forms.ToolBarButton statusButton;
		private System.Windows.Forms.ToolBarButton messageButton;
		private System.Windows.Forms.MenuItem runSelfTestsMenuItem;
		private System.Windows.Forms.MenuItem testIOMenuItem;
		private System.Windows.Forms.MenuItem connectLinkMenuItem;
		private System.Windows.Forms.MenuItem disconnectLinkMenuItem;
		/// <summary>
		/// Created once in the constructor and reused: the SFP buttons fill its grid and show it,
		/// and Dispose releases it through DisposeMe.
		/// </summary>
		private SFPForm _moreSfpDetailsForm;
		#endregion

		#region Construction and Destruction

		/// <summary>
		/// InitializeComponent must run first because it creates the controls that the later steps
		/// change; the extra buttons then go on the hardware control's own toolbar.
		/// </summary>
		public N5103MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			//
			// Connect self test buttons
			//
			// Refresh SFP Details
			ToolBarButton refreshSfpDetailsButton = 
				new ToolBarButton( "Refresh SFP Details" );
			this.m_hardwareUserControl.AddToolBarButton( refreshSfpDetailsButton, 
				new ToolBarButtonClickEventHandler( 
				this.OnRefreshSfpDetailsButtonClicked ) );
			
			// More SFP Details ...
			ToolBarButton moreSfpDetailsButton = 
				new ToolBarButton( "More SFP Details..." );
			this.m_hardwareUserControl.AddToolBarButton( moreSfpDetailsButton, 
				new ToolBarButtonClickEventHandler( 
				this.OnMoreSfpDetailsButtonClicked ) );

			// Built here but left hidden until the More SFP Details button is clicked.
			_moreSfpDetailsForm = new SFPForm();
			
			// Set main form size
			this.Size = new System.Drawing.Size( 960, 670 );

			// Connect initial OpState event handler to current component object
			N5103Component component = 
				this.GetModel().GetCurrentComponent() as N5103Component;
			// These subscriptions let the component push op-state changes and measurement stops
			// into the toolbar, instead of the form polling for them.
			component.OnOpStateChanged += 
				new OpStateChangedHandler(this.OnOpStateChanged);
			// Connect initial measurement stopped event handler to current component object
			component.MeasurementsStopped += new MeasurementsStoppedEventHandler(OnMeasurementsStopped);
		}

		/// <summary>
		/// Quick setup and settings-file loading go ahead only if the component agrees, so it can
		/// refuse while it is busy.
		/// </summary>
		protected override bool ProceedWithQuickSetup() 
		{
			N5103Component component = 
				this.GetModel().GetCurrentComponent() as N5103Component;
			return component.ProceedWithQuickSetup();
		}

		protected override bool ProceedWithSettingsFile() 
		{
			N5103Component component = 
				this.GetModel().GetCurrentComponent() as N5103Component;
			return component.ProceedWithSettingsFile();
		}

		protected override void OnHwSystemChanged( object sender, EventArgs e ) 
		{
			// Call base class method
			base.OnHwSystemChanged( sender, e );

			// Self-test and I/O-test menu items depend only on simulation mode here; the link
			// handlers disable them again while a link is connected.
			if ( this.GetModel().GetCurrentHwSystem().IsSimulation )
			{
				runSelfTestsMenuItem.Enabled = false;
				testIOMenuItem.Enabled = false;
			}
			else  // Physical system
			{
				runSelfTestsMenuItem.Enabled = true;
				testIOMenuItem.Enabled = true;
			}
		}

		private void OnMeasurementsStopped(object sender, EventArgs e)
		{
			// A stop coming from the component goes through the same path as a user stop, so the
			// toolbar and menu return to the idle state.
			StopInvoked(sender, e);
		}

		/// <summary>
		/// Mirrors the reported state onto the matching toggle button; because it only sets Pushed,
		/// the component is not called back.
		/// </summary>
		private void OnOpStateChanged(object sender, OpStateEventArgs e)
		{
			if ( e.Activity == Activity.Uplink )
			{
				this.uplinkButton.Pushed = e.OpState;
			}
			else if ( e.Activity == Activity.Downlink )
			{
				this.downlinkButton.Pushed = e.OpState;
			}
			else if ( e.Activity == Activity.TimingMeasurement )
			{
				this.tmButton.Pushed = e.OpState;
			}
		}
		#endregion

		#region InitializeComponent

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(N5103MainForm));
			this.pvImageList = new System.Windows.Forms.ImageList(this.components);
			((System.ComponentModel.ISupportInitialize)(this.hwConnectionStatusBarPanel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.applicationStatusBarPanel)).BeginInit();
			this.toolbarPanel.SuspendLayout();
			this.mainPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorStatusBarPanel)).BeginInit();
			this.SuspendLayout();
			// 
			// connectLinkButton
			// 
			this.connectLinkButton = new System.Windows.Forms.ToolBarButton();
			// 
			// disconnectLinkButton
			// 
			this.disconnectLinkButton = new System.Windows.Forms.ToolBarButton();
			// 
			// downlinkButton
			// 
			this.downlinkButton = new System.Windows.Forms.ToolBarButton();
			// 
			// uplinkButton
			// 
			this.uplinkButton = new System.Windows.Forms.ToolBarButton();
			// 
			// tmButton
			// 
			this.tmButton = new System.Windows.Forms.ToolBarButton();
			// 
			// statusButton
			// 
			this.statusButton = new System.Windows.Forms.ToolBarButton();
			// 
			// messageButton
			// 
			this.messageButton = new System.Windows.Forms.ToolBarButton();
			// 
			// runSelfTestsMenuItem
			// 
			this.runSelfTestsMenuItem = new System.Windows.Forms.MenuItem( "Run Self-Tests" );
			this.runSelfTestsMenuItem.Click += new System.EventHandler(runSelfTestsMenuItem_Click);
			// 
			// testIOMenuItem
			// 
			this.testIOMenuItem = new System.Windows.Forms.MenuItem( "Test I/O Connections" );
			this.testIOMenuItem.Click += new System.EventHandler(testIOMenuItem_Click);
			// 
			// connectLinkMenuItem
			// 
			this.connectLinkMenuItem = new System.Windows.Forms.MenuItem( "Connect Link" );
			this.connectLinkMenuItem.Click += new System.EventHandler(connectLinkMenuItem_Click);
			// 
			// disconnectLinkMenuItem
			// 
			this.disconnectLinkMenuItem = new System.Windows.Forms.MenuItem( "Disconnect Link" );
			this.disconnectLinkMenuItem.Click += new System.EventHandler(disconnectLinkMenuItem_Click);
			// 
			// runSelfTestsMenuItem
			// 
			this.runSelfTestsMenuItem.Enabled = false;
			// 
			// testIOMenuItem
			// 
			this.testIOMenuItem.Enabled = false;
			// 
			// toolBar
			// 
			this.toolBar.Name = "toolBar";
			// 
			// toolBarPlay
			// 
			this.toolBarPlay.ToolTipText = "Run";
			// 
			// toolBarUpdateHW
			// 
			this.toolBarUpdateHW.Visible = false;
			// 
			// playMenuItem
			// 
			this.playMenuItem.Text = "Run";
			// 
			// sep2MenuItem
			// 
			this.sep2MenuItem.Visible = false;
			// 
			// updateHwMenuItem
			// 
			this.updateHwMenuItem.Visible = false;
			// 
			// statusBar
			// 
			this.statusBar.Name = "statusBar";
			// 
			// toolbarPanel
			// 
			this.toolbarPanel.Name = "toolbarPanel";
			// 
			// mainPanel
			// 
			this.mainPanel.Name = "mainPanel";
			// 
			// selectedTreeNodePanel
			// 
			this.selectedTreeNodePanel.Name = "selectedTreeNodePanel";
			// 
			// splitter
			// 
			this.splitter.Name = "splitter";
			// 
			// treeView
			// 
			this.treeView.Name = "treeView";
			// 
			// m_quickSetupsUserControl
			// 
			this.m_quickSetupsUserControl.Name = "m_quickSetupsUserControl";
			// 
			// m_hardwareUserControl
			// 
			this.m_hardwareUserControl.Name = "m_hardwareUserControl";
			// 
			// pvImageList
			// 
			this.pvImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.pvImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("pvImageList.ImageStream")));
			this.pvImageList.TransparentColor = System.Drawing.Color.Gray;
			// 
			// toolBar
			// 
			this.toolBar.Buttons.Add(this.connectLinkButton);
			this.toolBar.Buttons.Add(this.disconnectLinkButton);
			this.toolBar.Buttons.Add(this.downlinkButton);
			this.toolBar.Buttons.Add(this.uplinkButton);
            this.toolBar.Buttons.Add(this.tmButton);
			this.toolBar.Buttons.Add(this.statusButton);
			this.toolBar.Buttons.Add(this.messageButton);
			// 
			// connectLinkButton
			// 
			this.connectLinkButton.ImageIndex = 32;
			this.connectLinkButton.ToolTipText = "Connect Link";
			// 
			// disconnectLinkButton
			// 
			this.disconnectLinkButton.ImageIndex = 33;
			this.disconnectLinkButton.ToolTipText = "Disconnect Link";
			// 
			// downlinkButton
			// 
			this.downlinkButton.ImageIndex = 30;
			this.downlinkButton.ToolTipText = "Downlink Operating State";
			this.downlinkButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			// 
			// uplinkButton
			// 
			this.uplinkButton.ImageIndex = 31;
			this.uplinkButton.ToolTipText = "Uplink Operating State";
			this.uplinkButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            // 
            // tmButton
            // 
            this.tmButton.ImageIndex = 37;
            this.tmButton.ToolTipText = "Timing Measurement Operating State";
            this.tmButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;

			// 
			// statusButton
			// 
			this.statusButton.ImageIndex = 36;
			this.statusButton.ToolTipText = "Status Monitor";
			// 
			// messageButton
			// 
			this.messageButton.ImageIndex = 35;
			this.messageButton.ToolTipText = "Message Log";
			// 
			// fileMenuItem
			// 
			this.fileMenuItem.MenuItems.Remove(this.openWaveformMenuItem);
			this.fileMenuItem.MenuItems.Remove(this.saveWaveformMenuItem);
			// 
			// toolsMenuItem
			// 
			this.toolsMenuItem.MenuItems.Remove(this.optionsMenuItem);
			this.toolsMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.runSelfTestsMenuItem,
																					  this.testIOMenuItem,
																					  this.optionsMenuItem});
			// 
			// controlMenuItem
			// 
			this.controlMenuItem.MenuItems.Add( 0, this.disconnectLinkMenuItem);
			this.controlMenuItem.MenuItems.Add( 0, this.connectLinkMenuItem);
			// 
			// systemMenuItem
			// 
			this.systemMenuItem.MenuItems.Remove(this.runSystemWizardMenuItem);
			this.toolBarStop.Enabled = false;
			this.disconnectLinkButton.Enabled = false;
			this.disconnectLinkMenuItem.Enabled = false;

			this.connectLinkButton.Enabled = true;
			this.connectLinkMenuItem.Enabled = true;
			this.playMenuItem.Enabled = true;
			this.stopMenuItem.Enabled = false;

			//Help Menu
			this.helpContentsMenuItem.Click += new System.EventHandler(this.helpContentsMenuItem_Click);
			this.helpIndexMenuItem.Click += new System.EventHandler(this.helpIndexMenuItem_Click);
			this.helpSearchMenuItem.Click += new System.EventHandler(this.helpSearchMenuItem_Click);
			
			// 
			// N5103MainForm
			// 
			this.AdditionalImageList = this.pvImageList;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(736, 545);
			this.Name = "N5103MainForm";
			this.Load += new System.EventHandler(this.N5103MainForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.hwConnectionStatusBarPanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.applicationStatusBarPanel)).EndInit();
			this.toolbarPanel.ResumeLayout(false);
			this.mainPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorStatusBarPanel)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Releases the designer components, the current component and the SFP form, in that order,
		/// before the base class cleans up.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}

                // The current component is disposed here, so no call may reach it after the form
                // closes.
                if (this.GetModel().GetCurrentComponent() != null)
                    (this.GetModel().GetCurrentComponent() as N5103Component).Dispose();

				if ( _moreSfpDetailsForm != null ) 
				{
					_moreSfpDetailsForm.DisposeMe();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Main

		[STAThread]
		static void Main() 
		{
			// Single-instance check: finds processes that share this module's name, for example
			// "App.exe" becomes "App", and hands focus to the first one that has a real window.
			Process current = Process.GetCurrentProcess();
			string name     = current.MainModule.ModuleName;

			// GetProcessesByName expects the name without its extension, so the four-character
			// suffix is cut off.
			if (name.EndsWith(".exe")) 
				name = name.Remove(name.Length - 4, 4);

			Process [] processes = Process.GetProcessesByName(name);

			// A count of one is this process alone, so the loop runs only when another instance
			// exists.
			if (processes.Length > 1)
			{
				for (int i=0; i<processes.Length; i++)
				{
					IntPtr windowHandle = processes[i].MainWindowHandle;

					// Handles that are not windows are skipped, so a process that has no main
					// window yet cannot stop this one from starting.
					if (WinAPI.IsWindow(windowHandle))
					{
						WinAPI.SwitchToThisWindow(windowHandle, false);
						
						if (WinAPI.IsIconic(windowHandle))
							WinAPI.ShowWindow(windowHandle, 9);

						// Exits without creating a form once an existing window has been brought
						// forward.
						return;
					}
				}
			}
			Application.Run( new N5103MainForm() );
		}

		#endregion

		#region Model creation

		protected override FrameworkModel CreateModel() 
		{
			return new N5103Model();
		}

		#endregion

		private void N5103MainForm_Load(object sender, System.EventArgs e)
		{
			
		}

		#region Playback Related
		protected override void playMenuItem_Click(object sender, System.EventArgs e) 
		{
			this.StartInvoked(sender, e);
		}

		protected override void stopMenuItem_Click(object sender, System.EventArgs e) 
		{
			this.StopInvoked(sender, e);
		}

		/// <summary>
		/// The toolbar state is switched before the base start runs; if that start throws an
		/// ApplicationException, StopInvoked puts the controls back to idle.
		/// </summary>
		private void StartInvoked(object sender, EventArgs e)
		{
			toolBarPlay.Enabled = false;
			toolBarStop.Enabled = true;

			try
			{
				base.playMenuItem_Click(sender, e);
				// The menu items change only after the base start returns, so a failed start
				// leaves Run enabled.
				this.playMenuItem.Enabled = false;
				this.stopMenuItem.Enabled = true;
			}
			catch (ApplicationException)
			{
				this.StopInvoked(sender, e);
			}
		}

		/// <summary>
		/// Resets both the toolbar and the menu to idle around the base stop, so it works whether
		/// it is called by the user, a failed start or a component event.
		/// </summary>
		private void StopInvoked(object sender, EventArgs e)
		{
			toolBarStop.Enabled = false;
			toolBarPlay.Enabled = true;
			base.stopMenuItem_Click(sender, e);
			this.playMenuItem.Enabled = true;
			this.stopMenuItem.Enabled = false;
		}
        #endregion

		#region ToolBarClick Method
        /// <summary>
        /// Routes clicks by reference to a button field; buttons not matched here, including those
        /// from the base form, go to the base handler.
        /// </summary>
        protected override void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button == this.toolBarPlay)
            {
                    StartInvoked(sender, e);
            }
            else if (e.Button == this.toolBarStop)
            {
                StopInvoked(sender, e);
            }
            else if (e.Button == connectLinkButton)
            {
                N5103Component component = 
                    this.GetModel().GetCurrentComponent() as N5103Component;
                // Controls are toggled only after ConnectLink returns, so an exception from it
                // leaves the buttons as they were.
                component.ConnectLink();

                connectLinkButton.Enabled = false;
                disconnectLinkButton.Enabled = true;
                connectLinkMenuItem.Enabled = false;
                disconnectLinkMenuItem.Enabled = true;

                // On physical hardware the self-test and I/O-test controls are locked while the
                // link is up; in simulation they are never enabled anyway.
                if ( !this.GetModel().GetCurrentHwSystem().IsSimulation )
                {
                    runSelfTestsMenuItem.Enabled = false;
                    testIOMenuItem.Enabled = false;
                    
                    // Disable hardware control buttons
                    m_hardwareUserControl.EnableSelfTestsButton = false;
                    m_hardwareUserControl.EnableTestIOConnectionsButton = false;

                }
            }
            else if (e.Button == disconnectLinkButton)
            {
                N5103Component component = 
                    this.GetModel().GetCurrentComponent() as N5103Component;
                component.DisconnectLink();

                disconnectLinkButton.Enabled = false;
                connectLinkButton.Enabled = true;
                disconnectLinkMenuItem.Enabled = false;
                connectLinkMenuItem.Enabled = true;

                if ( !this.GetModel().GetCurrentHwSystem().IsSimulation )
                {
                    runSelfTestsMenuItem.Enabled = true;
                    testIOMenuItem.Enabled = true;

                    // Enable hardware control buttons
                    m_hardwareUserControl.EnableSelfTestsButton = true;
                    m_hardwareUserControl.EnableTestIOConnectionsButton = true;
                }
            }
            else if( e.Button == downlinkButton )
            {
                try
                {
                    N5103Component component =
                        this.GetModel().GetCurrentComponent() as N5103Component;
                    // A toggle-style button has already flipped Pushed when the click arrives, so
                    // Pushed holds the state being requested.
                    component.DownlinkOpState = e.Button.Pushed;

                    // The button state is read back from the component after the set, so the toggle
                    // shows the state that actually took effect.
                    e.Button.Pushed = component.DownlinkOpState;
                }
                catch( Exception ex )
                {
                    System.Windows.Forms.MessageBox.Show( GUIContext.Owner, ex.Message,
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // If the request fails, the button is reset to whatever state the component
                    // still reports, so the toggle does not show a state that was never applied.
                    e.Button.Pushed = (this.GetModel().GetCurrentComponent() 
                        as N5103Component).DownlinkOpState;
                }
            }
            else if( e.Button == uplinkButton )
            {
                try
                {
                    N5103Component component = 
                        this.GetModel().GetCurrentComponent() as N5103Component;
                    component.UplinkOpState = e.Button.Pushed;
                    
                    // Reading the state back keeps the toggle in line with what the component
                    // actually accepted.
                    e.Button.Pushed = component.UplinkOpState;
                }
                catch( Exception ex )
                {
                    System.Windows.Forms.MessageBox.Show( GUIContext.Owner, ex.Message,
						"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    e.Button.Pushed = (this.GetModel().GetCurrentComponent() 
                        as N5103Component).UplinkOpState;
                }
            }
            else if( e.Button == tmButton )
            {
                try
                {
                    N5103Component component = 
                        this.GetModel().GetCurrentComponent() as N5103Component;
                    component.TimingMeasurementOpState = e.Button.Pushed;
                    
                    // Same request, read-back and error handling as the downlink and uplink
                    // branches.
                    e.Button.Pushed = component.TimingMeasurementOpState;
                }
                catch( Exception ex )
                {
                    System.Windows.Forms.MessageBox.Show( GUIContext.Owner, ex.Message,
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    e.Button.Pushed = (this.GetModel().GetCurrentComponent() 
                        as N5103Component).TimingMeasurementOpState;
                }
            }
            else if (e.Button == statusButton)
            {
                ( this.GetModel().GetCurrentComponent() as N5103Component ).
                    ShowStatusMonitorForm();
            }
            else if (e.Button == messageButton)
            {
                ( this.GetModel().GetCurrentComponent() as N5103Component ).
                    ShowMessageWindowForm();
            }
            else
            {
                base.toolBar_ButtonClick(sender, e);
            }
        }
        #endregion

		#region Self-Test and I/O Related
		
		/// <summary>
		/// Refreshes the stored SFP data and the property grid; the detail form is filled again
		/// only if it is open, so a hidden form is not updated.
		/// </summary>
		private void OnRefreshSfpDetailsButtonClicked( object sender, 
			ToolBarButtonClickEventArgs e )
		{
			// Update SFP details
			N5103Component component = 
				this.GetModel().GetCurrentComponent() as N5103Component;
			component.UpdateSfpDetails();

			// Update GUI propertygrid
			m_hardwareUserControl.RefreshPropertyGrid();
			
			// Update SFP form
			if ( this._moreSfpDetailsForm.Visible )
			{
				component.UpdateMoreSfpDetails( this._moreSfpDetailsForm.Grid );
				this._moreSfpDetailsForm.Refresh();
			}
		}

		private void OnMoreSfpDetailsButtonClicked( object sender, 
			ToolBarButtonClickEventArgs e )
		{
			// Update SFP form
			N5103Component component = 
				this.GetModel().GetCurrentComponent() as N5103Component;
			// Fills the grid before the form is shown, so it never opens with old contents.
			component.UpdateMoreSfpDetails( this._moreSfpDetailsForm.Grid );
			this._moreSfpDetailsForm.Refresh();

			// Show SFP form
			this._moreSfpDetailsForm.Visible = true;
		}

		/// <summary>
		/// Same steps as the connect toolbar button, so menu and toolbar give the same control
		/// states.
		/// </summary>
		private void connectLinkMenuItem_Click(object sender, EventArgs e)
		{
			N5103Component component = 
				this.GetModel().GetCurrentComponent() as N5103Component;
			component.ConnectLink();

			connectLinkButton.Enabled = false;
			disconnectLinkButton.Enabled = true;
			connectLinkMenuItem.Enabled = false;
			disconnectLinkMenuItem.Enabled = true;
			
			if ( !this.GetModel().GetCurrentHwSystem().IsSimulation )
			{
				runSelfTestsMenuItem.Enabled = false;
				testIOMenuItem.Enabled = false;
			
				// Disable hardware control buttons
				m_hardwareUserControl.EnableSelfTestsButton = false;
				m_hardwareUserControl.EnableTestIOConnectionsButton = false;
			}
		}

		/// <summary>
		/// Reverses the connect handler: unlocks the self-test controls again on physical hardware.
		/// </summary>
		private void disconnectLinkMenuItem_Click(object sender, EventArgs e)
		{
			N5103Component component = 
				this.GetModel().GetCurrentComponent() as N5103Component;
			component.DisconnectLink();

			disconnectLinkButton.Enabled = false;
			connectLinkButton.Enabled = true;
			disconnectLinkMenuItem.Enabled = false;
			connectLinkMenuItem.Enabled = true;

			if ( !this.GetModel().GetCurrentHwSystem().IsSimulation )
			{
				runSelfTestsMenuItem.Enabled = true;
				testIOMenuItem.Enabled = true;

				// Enable hardware control buttons
				m_hardwareUserControl.EnableSelfTestsButton = true;
				m_hardwareUserControl.EnableTestIOConnectionsButton = true;
			}
		}
		#endregion

		private void testIOMenuItem_Click(object sender, System.EventArgs e)
		{
			this.GetModel().TestIOConnectionsWithProgressForm();
		}


		private void runSelfTestsMenuItem_Click(object sender, System.EventArgs e)
		{
			this.GetModel().RunSelfTestsWithProgressForm();
		}

		/// <summary>
		/// File dialog filter written as description|pattern pairs: settings files first, then all
		/// files.
		/// </summary>
		protected override string SaveSettingsFileDialogFilter
		{
			get
			{
				return "Settings files (*.cpri)|*.cpri|All files (*.*)|*.*";
			}
		}

		protected override string OpenSettingsFileDialogFilter
		{
			get
			{
				return "Settings files (*.cpri)|*.cpri|All files (*.*)|*.*";
			}
		}

        /// <summary>
        /// Asks the component before changing hardware, then stops the status thread so that it
        /// does not run while the wizard changes the connections.
        /// </summary>
        protected override void changeHwMenuItem_Click(object sender, System.EventArgs e)
        {
		   	N5103Component component = 
			    this.GetModel().GetCurrentComponent() as N5103Component;
            if ( !component.ProceedWithChangeHardware() )
            {
                return;
            }

			// Remember the current state to restore it if the wizard is canceled
			string previousFunction  = this.GetModel().GetCurrentFunction();
            Base_HwSystem previousHwSystem = this.GetModel().GetCurrentHwSystem();

            string newhwsystemName = "";
            Base_HwSystem newhwsystem = null;

            // Kill the status monitor thread first to make sure nothing conflicts with 
			// the existing settings.
            component.CancelHwStatusThread();
            
			// The current function is passed through unchanged; only the hardware system can
			// change.
			if ( HwSystemManager.RunChangeHwConnectionsWizard( 
				this.GetModel().GetCurrentFunction(),  // This current function is keep the same
                this.GetModel().GetCurrentHwSystem(), 
				out newhwsystemName, out newhwsystem ) != DialogResult.OK )
            {
                // Canceled by user
                // Restore the function and hardware system held before the wizard
                newhwsystemName = previousFunction;
                newhwsystem = previousHwSystem;
            } 

            // A wait cursor is shown while SetCurrentHwSystem applies the chosen system, and the
            // default cursor is restored afterwards.
            Cursor.Current = Cursors.WaitCursor;

            this.GetModel().SetCurrentHwSystem( newhwsystemName, newhwsystem );

            Cursor.Current= Cursors.Default;
        }

        protected override void OnOpenQuickSetupBegin(string quickSetupName)
        {
            // Cancel the status thread if running
            N5103Component component =
                this.GetModel().GetCurrentComponent() as N5103Component;
            // The status thread is stopped before the base class starts loading the quick setup.
            component.CancelHwStatusThread();

            base.OnOpenQuickSetupBegin(quickSetupName);
        }

		private void helpContentsMenuItem_Click(object sender, System.EventArgs e)
		{
			// DocDir ends in a backslash or is empty, so joining it to the file name gives either
			// a full path or the bare name.
			Help.ShowHelp( this, this.DocDir+this.HelpFile );
		}

		private void helpIndexMenuItem_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelpIndex( this, this.DocDir+this.HelpFile );		
		}

		private void helpSearchMenuItem_Click(object sender, System.EventArgs e)
		{
			// HelpNavigator.Find with an empty parameter opens the help file's search page with no
			// search term.
			Help.ShowHelp( this, this.DocDir+this.HelpFile, 
				HelpNavigator.Find, "");
		}

		private string HelpFile
		{
			get
			{
				return "N5120A.chm";
			}
		}
		/// <summary>
		/// Goes two directory levels up from the executable and adds "doc\\"; for example
		/// "C:\\X\\bin\\app.exe" becomes "C:\\X\\bin", then "C:\\X\\", then "C:\\X\\doc\\".
		/// </summary>
		private string DocDir
		{
			get
			{
				//figure out main directory from the executable path and then search from there
				string path = Application.ExecutablePath;
				// An empty path falls through and is returned empty.
				if (path.Length > 0)
				{
					int lastslash = path.LastIndexOf("\\");
					if (lastslash >= 0)
					{
						path = path.Substring(0, lastslash);
						//get the next level up, doc is in the main directory
						lastslash = path.LastIndexOf("\\");
						if (lastslash >= 0)
						{
							// Keeping the trailing backslash (lastslash+1) lets "doc\\" be added
							// straight after it.
							path = path.Substring(0, lastslash+1);
							
							path += "doc\\";
						}
						else
							path = "";
					}
					else
						path = "";
				}
				
				return path;
			}
		}
	}
		#region Model
	/// <summary>
	/// Framework model that supplies application details and the one component the form works with.
	/// </summary>
	public class N5103Model : FrameworkModel 
	{
		public N5103Model()
		{
		}

		public override string ApplicationName 
		{
			get 
			{
				return "Agilent Baseband Studio for CPRI RE Test";
			}
		}

		/// <summary>
		/// Returns a single component; the form's casts to N5103Component depend on it being
		/// current.
		/// </summary>
		protected override ISupportFramework[] CreateComponents() 
		{
			return new ISupportFramework[] { new N5103Component() };
		}

		public override String ApplicationVersion
		{
			get
			{
				return (System.Reflection.Assembly.GetExecutingAssembly().GetName()).Version.ToString();
			}
		}

		public override String ApplicationReleaseDate
		{
			get
			{
				return "Sept 2007";
			}
		}

		public override String ApplicationCopyrightYear
		{
			get
			{
				return "2006, 2007";
			}
		}
	}

	#endregion

	/// <summary>
	/// Signature of the component's OnOpStateChanged event, which the main form subscribes to.
	/// </summary>
	public delegate void OpStateChangedHandler( object sender, OpStateEventArgs e );
	/// <summary>
	/// Each value matches one toggle button in OnOpStateChanged and one op-state property on the
	/// component.
	/// </summary>
	public enum Activity { Uplink, Downlink, TimingMeasurement };
}
