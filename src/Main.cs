/*
 * Shows a tray-resident window that lists the Windows services named in services.xml and also
 * installed on this machine. From it the user can start, stop, pause, resume and restart them, and
 * change their start mode. InitializeServiceList builds the list. Selecting an entry stores its
 * service name in currentService and points the single shared ServiceController sc at it; sc's
 * status and capabilities decide which buttons are enabled. Start mode is read and written through
 * WMI Win32_Service objects. Each action that succeeds ends in refreshService, which re-runs
 * setButtonStates so the buttons match the new state. Minimizing hides the window, and
 * double-clicking the tray icon restores it.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;
using TheVaultLib;
using System.Management;


namespace Custom_Service_Manager
{
    public class Main : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// These controls are public because other forms reach into this one; RemoveServiceForm
        /// reads serviceList to build its own list.
        /// </summary>
        public ListBox serviceList;
        public Button stopButton;
        public Button pauseButton;
        public Button restartButton;
        public ToolStripMenuItem serToolStripMenuItem;
        public ToolStripMenuItem refreshStatusToolStripMenuItem;
        public ToolStripMenuItem helpToolStripMenuItem;
        public ToolStripMenuItem aboutAppToolStripMenuItem;
        public MenuStrip menuStrip1;
        public StatusStrip statusStrip1;
        public ToolStripStatusLabel toolStripStatusLabel1;
        public NotifyIcon notifyIcon1;
        public Button startButton;
        public ToolStripMenuItem addServiceToolStripMenuItem;
        public ComboBox startMode;
        public Button setMode;
        private ToolStripMenuItem removeServiceToolStripMenuItem;

        /// <summary>
        /// Kept as a field only so the error path in InitializeServiceList can still close it.
        /// </summary>
        XmlTextReader reader;
        /// <summary>
        /// One controller is shared by every action. Each handler sets its ServiceName to
        /// currentService before use, so it always targets the selected service.
        /// </summary>
        ServiceController sc;
        /// <summary>
        /// The service key name, taken from the selected item's Tag. The empty and null checks in
        /// each handler treat either value as "nothing selected".
        /// </summary>
        string currentService;
        /// <summary>
        /// The display name, taken from the selected item's Text.
        /// </summary>
        string currentServiceDN;
        private AddServiceForm asf;
        private RemoveServiceForm rsf;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Main));
            this.serviceList = new ListBox();
            this.stopButton = new Button();
            this.pauseButton = new Button();
            this.restartButton = new Button();
            this.serToolStripMenuItem = new ToolStripMenuItem();
            this.refreshStatusToolStripMenuItem = new ToolStripMenuItem();
            this.addServiceToolStripMenuItem = new ToolStripMenuItem();
            this.removeServiceToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.aboutAppToolStripMenuItem = new ToolStripMenuItem();
            this.menuStrip1 = new MenuStrip();
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabel1 = new ToolStripStatusLabel();
            this.notifyIcon1 = new NotifyIcon(this.components);
            this.startButton = new Button();
            this.startMode = new ComboBox();
            this.setMode = new Button();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // serviceList
            // 
            this.serviceList.FormattingEnabled = true;
            this.serviceList.Location = new System.Drawing.Point(10, 38);
            this.serviceList.Name = "serviceList";
            this.serviceList.Size = new System.Drawing.Size(245, 173);
            this.serviceList.TabIndex = 0;
            this.serviceList.SelectedIndexChanged += new System.EventHandler(this.serviceList_SelectedIndexChanged);
            // 
            // stopButton
            // 
            this.stopButton.Enabled = false;
            this.stopButton.Location = new System.Drawing.Point(270, 64);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(90, 20);
            this.stopButton.TabIndex = 2;
            this.stopButton.Text = "Stop Service";
            this.stopButton.UseVisualStyleBackColor = true;
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // pauseButton
            // 
            this.pauseButton.Enabled = false;
            this.pauseButton.Location = new System.Drawing.Point(270, 90);
            this.pauseButton.Name = "pauseButton";
            this.pauseButton.Size = new System.Drawing.Size(90, 20);
            this.pauseButton.TabIndex = 3;
            this.pauseButton.Text = "Pause Service";
            this.pauseButton.UseVisualStyleBackColor = true;
            this.pauseButton.Click += new System.EventHandler(this.pauseButton_Click);
            // 
            // restartButton
            // 
            this.restartButton.Enabled = false;
            this.restartButton.Location = new System.Drawing.Point(270, 116);
            this.restartButton.Name = "restartButton";
            this.restartButton.Size = new System.Drawing.Size(90, 20);
            this.restartButton.TabIndex = 4;
            this.restartButton.Text = "Restart Service";
            this.restartButton.UseVisualStyleBackColor = true;
            this.restartButton.Click += new System.EventHandler(this.restartButton_Click);
            // 
            // serToolStripMenuItem
            // 
            this.serToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.refreshStatusToolStripMenuItem,
            this.addServiceToolStripMenuItem,
            this.removeServiceToolStripMenuItem});
            this.serToolStripMenuItem.Name = "serToolStripMenuItem";
            this.serToolStripMenuItem.Size = new System.Drawing.Size(59, 20);
            this.serToolStripMenuItem.Text = "Services";
            // 
            // refreshStatusToolStripMenuItem
            // 
            this.refreshStatusToolStripMenuItem.Name = "refreshStatusToolStripMenuItem";
            this.refreshStatusToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.refreshStatusToolStripMenuItem.Text = "Refresh Status";
            this.refreshStatusToolStripMenuItem.Click += new System.EventHandler(this.refreshStatusToolStripMenuItem_Click);
            // 
            // addServiceToolStripMenuItem
            // 
            this.addServiceToolStripMenuItem.Name = "addServiceToolStripMenuItem";
            this.addServiceToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.addServiceToolStripMenuItem.Text = "Add Service";
            this.addServiceToolStripMenuItem.Click += new System.EventHandler(this.addServiceToolStripMenuItem_Click);
            // 
            // removeServiceToolStripMenuItem
            // 
            this.removeServiceToolStripMenuItem.Name = "removeServiceToolStripMenuItem";
            this.removeServiceToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.removeServiceToolStripMenuItem.Text = "Remove Service";
            this.removeServiceToolStripMenuItem.Click += new System.EventHandler(this.removeServiceToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.aboutAppToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutAppToolStripMenuItem
            // 
            this.aboutAppToolStripMenuItem.Name = "aboutAppToolStripMenuItem";
            this.aboutAppToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.aboutAppToolStripMenuItem.Text = "About";
            this.aboutAppToolStripMenuItem.Click += new System.EventHandler(this.aboutAppToolStripMenuItem_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.serToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(372, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 224);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(372, 22);
            this.statusStrip1.TabIndex = 5;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(109, 17);
            this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipTitle = "Double-click to open.";
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "Custom Service Manager";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            // 
            // startButton
            // 
            this.startButton.Enabled = false;
            this.startButton.Location = new System.Drawing.Point(270, 38);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(90, 20);
            this.startButton.TabIndex = 6;
            this.startButton.Text = "Start Service";
            this.startButton.UseVisualStyleBackColor = true;
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // startMode
            // 
            this.startMode.Enabled = false;
            this.startMode.FormattingEnabled = true;
            this.startMode.Items.AddRange(new object[] {
            "Automatic",
            "Manual",
            "Disabled",
            "Unknown"});
            this.startMode.Location = new System.Drawing.Point(270, 142);
            this.startMode.Name = "startMode";
            this.startMode.Size = new System.Drawing.Size(90, 21);
            this.startMode.TabIndex = 7;
            // 
            // setMode
            // 
            this.setMode.Enabled = false;
            this.setMode.Location = new System.Drawing.Point(270, 169);
            this.setMode.Name = "setMode";
            this.setMode.Size = new System.Drawing.Size(90, 20);
            this.setMode.TabIndex = 8;
            this.setMode.Text = "Set Mode";
            this.setMode.UseVisualStyleBackColor = true;
            this.setMode.Click += new System.EventHandler(this.setMode_Click);
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(372, 246);
            this.Controls.Add(this.setMode);
            this.Controls.Add(this.startMode);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.restartButton);
            this.Controls.Add(this.pauseButton);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.serviceList);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Main";
            this.Text = "Custom Service Manager";
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// The list is loaded before the window is minimized and hidden, so the form starts in the
        /// tray with its list already filled.
        /// </summary>
        public Main()
        {
            InitializeComponent();
            InitializeServiceList();
            this.WindowState = FormWindowState.Minimized;
            this.Hide();
        }

        private void serviceList_SelectedIndexChanged(object sender, EventArgs e)
        {
            setButtonStates();
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            startService();
        }

        /// <summary>
        /// Refreshes the status first, so an already running service is left alone. If the service
        /// does not reach Running within 30 seconds, WaitForStatus throws; that exception and any
        /// failure from Start appear as a message box, and the button refresh is skipped.
        /// </summary>
        private void startService()
        {
            if (currentService != null && currentService != "")
            {
                try
                {
                    sc.ServiceName = currentService;
                    sc.Refresh();
                    if (sc.Status != ServiceControllerStatus.Running)
                    {
                        sc.Start();
                        sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 0, 30, 0));
                    }
                    refreshService();
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
            else
                System.Windows.Forms.MessageBox.Show("You must select a service first.");
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            stopService();
        }

        /// <summary>
        /// Only a Running service is stopped; a Paused service is left as it is. Waits up to 30
        /// seconds for Stopped, and any exception is reported in a message box.
        /// </summary>
        private void stopService()
        {
            if (currentService != null && currentService != "")
            {
                try
                {
                    sc.ServiceName = currentService;
                    sc.Refresh();
                    if (sc.Status == ServiceControllerStatus.Running)
                    {
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 0, 30, 0));
                    }
                    refreshService();
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
            else
                System.Windows.Forms.MessageBox.Show("You must select a service first.");
        }

        private void pauseButton_Click(object sender, EventArgs e)
        {
            pauseContService();
        }

        /// <summary>
        /// Toggles between paused and running. The button caption is changed before the call, so it
        /// shows the next action even if the wait then fails. A service that is neither Paused nor
        /// Running is only refreshed.
        /// </summary>
        private void pauseContService()
        {
            if (currentService != null && currentService != "")
            {
                try
                {
                    sc.ServiceName = currentService;
                    sc.Refresh();
                    if (sc.Status == ServiceControllerStatus.Paused)
                    {
                        pauseButton.Text = "Pause Service";
                        sc.Continue();
                        sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 0, 30, 0));
                    }
                    else if (sc.Status == ServiceControllerStatus.Running)
                    {
                        pauseButton.Text = "Un-Pause Service";
                        sc.Pause();
                        sc.WaitForStatus(ServiceControllerStatus.Paused, new TimeSpan(0, 0, 0, 30, 0));
                    }
                    refreshService();
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
            else
                System.Windows.Forms.MessageBox.Show("You must select a service first.");
        }

        /// <summary>
        /// Both calls do their own checks and messages. If the stop fails, its message is shown and
        /// the start is still tried. A service that is still running is left alone by startService.
        /// </summary>
        private void restartButton_Click(object sender, EventArgs e)
        {
            stopService();
            startService();
        }

        private void refreshStatusToolStripMenuItem_Click(object sender, EventArgs e)
        {
            refreshService();
        }

        /// <summary>
        /// setButtonStates reads the selection again, so this also rebinds sc to the selected
        /// service and re-queries its start mode.
        /// </summary>
        private void refreshService()
        {
            sc.Refresh();
            setButtonStates();
        }

        private void aboutAppToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("Custom Service Manager\n" +
                "Programmed by:\n" +
                "Alex Sample and Jordan Example\n\n" +
                "©2008 Example Soft\n" +
                "www.examplesoft.example", "About");
        }

        /// <summary>
        /// Each button is changed only when its capability check passes. When CanStop or
        /// CanPauseAndContinue is false, the matching buttons keep whatever Enabled value they
        /// already had.
        /// </summary>
        private void setButtonStateRunning()
        {
            startButton.Enabled = false;
            if (sc.CanStop)
                stopButton.Enabled = true;
            if (sc.CanPauseAndContinue)
                pauseButton.Enabled = true;
            if (sc.CanStop)
                restartButton.Enabled = true;
        }

        private void setButtonStatePaused()
        {
            startButton.Enabled = false;
            if (sc.CanStop)
                stopButton.Enabled = false;
            if (sc.CanPauseAndContinue)
                pauseButton.Enabled = true;
            if (sc.CanStop)
                restartButton.Enabled = false;
        }

        private void setButtonStateStopped()
        {
            startButton.Enabled = true;
            if (sc.CanStop)
                stopButton.Enabled = false;
            if (sc.CanPauseAndContinue)
                pauseButton.Enabled = false;
            if (sc.CanStop)
                restartButton.Enabled = false;
        }

        /// <summary>
        /// Also selects index 2 ("Disabled") in the start-mode box. It leaves startMode and setMode
        /// enabled, so a disabled service can still have its mode changed. Public so
        /// RemoveServiceForm can call it when the list becomes empty.
        /// </summary>
        public void setButtonDisabledAll()
        {
            startMode.SelectedIndex = 2;
            startButton.Enabled = false;
            stopButton.Enabled = false;
            pauseButton.Enabled = false;
            restartButton.Enabled = false;
        }

        /// <summary>
        /// Runs on every selection change and after every action.
        /// </summary>
        private void setButtonStates()
        {
            if (serviceList != null && serviceList.SelectedItem != null)
            {
                // Assumes every list entry is a ListViewItemEx; InitializeServiceList only adds
                // that type.
                ListViewItemEx item = (ListViewItemEx)serviceList.Items[serviceList.SelectedIndex];
                startMode.Enabled = true;
                setMode.Enabled = true;
                if (item != null && item.Tag != null)
                {
                    try
                    {
                        currentService = item.Tag.ToString();
                        currentServiceDN = item.Text.ToString();
                        // Fresh WMI read each time. For a service with StartMode "Auto", element 0
                        // is "Auto", index 0 ("Automatic") is selected, and the status and buttons
                        // are then set below.
                        item.user2 = getServiceAttributes(currentService, currentServiceDN);

                        // WMI reports "Auto", but the combo text is "Automatic". That is why the
                        // match is done here by index, not by text.
                        if(item.user2[0].ToLower() == "auto")
                            startMode.SelectedIndex = 0;
                        else if (item.user2[0].ToLower() == "manual")
                            startMode.SelectedIndex = 1;
                        else if (item.user2[0].ToLower() == "disabled")
                        {
                            // A disabled service gets no action buttons and returns before the
                            // status label is updated, so the label keeps its previous text.
                            setButtonDisabledAll();
                            startMode.SelectedIndex = 2;
                            return;
                        }
                        else
                            startMode.SelectedIndex = 3;

                        if (currentService != null && currentService != "")
                        {
                            sc.ServiceName = currentService;
                            // Produces text such as "Service is Running".
                            toolStripStatusLabel1.Text = "Service is " + sc.Status;
                            // Only Running and Paused get their own layouts. Stopped and every
                            // pending state fall through to the stopped layout.
                            if (sc.Status.ToString() == "Running")
                                setButtonStateRunning();
                            else if (sc.Status.ToString() == "Paused")
                                setButtonStatePaused();
                            else
                                setButtonStateStopped();
                        }
                    }
                    catch
                    {
                        // Any failure while reading WMI or the service status leaves every action
                        // button off rather than showing stale states.
                        setButtonDisabledAll();
                    }
                }
            }
            else
                setButtonDisabledAll();
        }

        /// <summary>
        /// Builds a WMI path to Win32_Service on the local machine, fills the input parameter
        /// AttributeName of the method Action with the current combo text, and invokes it. Returns
        /// true only when the method's ReturnValue is 0. For example, choosing "Manual" sends
        /// StartMode = "Manual" to ChangeStartMode.
        /// </summary>
        private bool setServiceAttribute(string ServiceName, string DisplayName, string AttributeName, string Action)
        {
            ManagementPath path = new ManagementPath();
            ManagementBaseObject outParams = null;

            path.Server = Environment.MachineName;
            path.NamespacePath = @"root\CIMV2";
            path.RelativePath = @"Win32_Service.Name='" + ServiceName + "'";

            ManagementObject service = new System.Management.ManagementObject(path);
            ManagementBaseObject inParams = service.GetMethodParameters(Action);

            inParams[AttributeName] = startMode.SelectedItem.ToString();
            outParams = service.InvokeMethod(Action, inParams, null);

            // WMI method results report ReturnValue as an unsigned 32-bit value, so the cast is to
            // uint.
            uint i = (uint)outParams.Properties["ReturnValue"].Value;
            if (i == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns a one-element array whose only entry is the WMI StartMode string;
        /// setButtonStates stores it in the item's user2.
        /// </summary>
        private string[] getServiceAttributes(string ServiceName, string DisplayName)
        {
            ManagementPath path = new ManagementPath();

            path.Server = Environment.MachineName;
            path.NamespacePath = @"root\CIMV2";
            path.RelativePath = "Win32_Service.Name='" + ServiceName + "'";

            ManagementObject service = new System.Management.ManagementObject(path);

            string[] s = new string[1];

            s[0] = service.GetPropertyValue("StartMode").ToString();
            return s;
        }

        /// <summary>
        /// Can be called again to rebuild the list; RemoveServiceForm does this after rewriting the
        /// file. Items are cleared first so entries are not added twice.
        /// </summary>
        public void InitializeServiceList()
        {
            try
            {
                // A relative path, so the file is looked up in the process's current working
                // directory.
                reader = new XmlTextReader("services.xml");
                // With no resolver, references to external resources in the file are not fetched.
                reader.XmlResolver = null;
                sc = new ServiceController();
                sc.MachineName = ".";
                // A snapshot of the installed services, used to check the names in the file.
                ServiceController[] services = ServiceController.GetServices();
                // True while the reader is between a <service> start tag and its end tag. Only
                // text found in that span is treated as a service name.
                bool getItem = false;
                serviceList.Items.Clear();

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                if (reader.Name == "service")
                                    getItem = true;
                                break;
                            }
                        case XmlNodeType.Text:
                            {
                                if (getItem)
                                {
                                    foreach (ServiceController s in services)
                                    {
                                        // Matches the file's text against display names, ignoring
                                        // case. Names with no installed service are skipped
                                        // silently, and each matching name adds one entry, so
                                        // repeated names give repeated entries.
                                        if (s.DisplayName.ToLower() == reader.Value.ToLower())
                                        {
                                            ListViewItemEx item = new ListViewItemEx();
                                            item.Text = s.DisplayName;
                                            // The item shows the display name, while the Tag
                                            // carries the service key name that the handlers use
                                            // for ServiceController and WMI.
                                            item.Tag = s.ServiceName;
                                            serviceList.Items.Add(item);
                                        }
                                    }
                                }
                                break;
                            }
                        case XmlNodeType.EndElement:
                            {
                                if (reader.Name == "service")
                                    getItem = false;
                                break;
                            }
                    }
                }

                reader.Close();
                toolStripStatusLabel1.Text = "";
            }
            catch (Exception er)
            {
                // A missing or malformed file lands here. The message and stack trace are shown,
                // and whatever entries were read before the failure stay in the list.
                System.Windows.Forms.MessageBox.Show(er.Message + "\n" + er.StackTrace);
                try { reader.Close(); }
                catch { }
            }
        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            // Minimizing hides the window from the taskbar; the tray icon is then the way back.
            if (FormWindowState.Minimized == this.WindowState)
                this.Hide();
            else
            {
                // Keeps the control column 15 pixels inside the right edge. With a form width of
                // 400 and a button width of 90, the button's left edge becomes 295.
                startButton.Location = new Point(this.Width - 15 - startButton.Width, startButton.Location.Y);
                stopButton.Location = new Point(this.Width - 15 - stopButton.Width, stopButton.Location.Y);
                pauseButton.Location = new Point(this.Width - 15 - pauseButton.Width, pauseButton.Location.Y);
                restartButton.Location = new Point(this.Width - 15 - restartButton.Width, restartButton.Location.Y);
                startMode.Location = new Point(this.Width - 15 - startMode.Width, startMode.Location.Y);
                setMode.Location = new Point(this.Width - 15 - setMode.Width, setMode.Location.Y);
                // The list stretches to 10 pixels left of the buttons and 18 pixels above the
                // status strip.
                serviceList.Size = new System.Drawing.Size(stopButton.Left - 10 - serviceList.Left, statusStrip1.Top - 18 - serviceList.Top);
            }
        }

        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            this.Show();
            // Show comes before restoring the window state, so the window reappears at normal
            // size.
            this.WindowState = FormWindowState.Normal;
        }

        private void addServiceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog gets this form so it can work on the same controls; ShowDialog blocks
            // until it closes.
            this.asf = new AddServiceForm(this);
            this.asf.ShowDialog(this);
        }

        private void setMode_Click(object sender, EventArgs e)
        {
            if (currentService != null && currentService != "")
            {
                try
                {
                    // The DisplayName argument is passed along, but the WMI path is built only
                    // from the service key name.
                    if (!setServiceAttribute(currentService, currentServiceDN, "startmode", "ChangeStartMode"))
                    {
                        System.Windows.Forms.MessageBox.Show("Could not change start mode.");
                        sc.ServiceName = currentService;
                        sc.Refresh();
                    }
                    // Runs on success and on failure, re-reading the start mode from WMI so the
                    // combo shows the service's actual mode.
                    refreshService();
                }
                catch (Exception e2)
                {
                    System.Windows.Forms.MessageBox.Show(e2.Message);
                }
            }
            else
                System.Windows.Forms.MessageBox.Show("You must select a service first.");
        }

        private void removeServiceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.rsf = new RemoveServiceForm(this);
            this.rsf.ShowDialog(this);
        }
    }
}
