/*
 * Tests drive the program's main window and its add and remove dialogs against the stubbed service
 * table. The constructor gives each test a fresh temporary working directory, clears SERVICE_TABLE
 * so the stubs read services.tsv there, writes a four-service table and a services.xml watch list;
 * Dispose closes the window, restores the old directory and deletes the temporary one. Each test
 * opens the window through Open, selects a service by display name and clicks buttons, then checks
 * the table file through Row and the window through Buttons and Listed. Private members of Main
 * and the dialogs are reached by reflection. Parallel runs are disabled because the working
 * directory and environment are shared by the whole process.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Each test works in a directory of its own, which it makes the working directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Custom_Service_Manager.Tests
{
    /// <summary>
    /// The program's jobs, run through Main and its dialogs over the stand-in of stubs/, whose
    /// table each test writes.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Captured when the test object is built, before the constructor changes directory, so
        /// Dispose can return to it.
        /// </summary>
        private readonly string oldDirectory = Environment.CurrentDirectory;
        private Main main;

        public JobTests()
        {
            string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            Environment.CurrentDirectory = directory;
            // With the variable cleared, the stubs fall back to services.tsv in the new working
            // directory, so a value set outside the tests cannot redirect them.
            Environment.SetEnvironmentVariable("SERVICE_TABLE", null);
            // Spooler runs and can stop but not pause, W32Time is stopped and manual, wuauserv is
            // paused, and RemoteRegistry is stopped and disabled.
            File.WriteAllText("services.tsv",
                "Spooler\tPrint Spooler\tAuto\tRunning\ttrue\tfalse\n" +
                "W32Time\tWindows Time\tManual\tStopped\ttrue\ttrue\n" +
                "wuauserv\tWindows Update\tAuto\tPaused\ttrue\ttrue\n" +
                "RemoteRegistry\tRemote Registry\tDisabled\tStopped\ttrue\tfalse\n");
            // "print spooler" differs from the table only in case and "No Such Service" is not
            // installed; the first test expects the first shown as "Print Spooler" and the last
            // left out.
            Watch("print spooler", "Windows Time", "Windows Update", "Remote Registry", "No Such Service");
        }

        public void Dispose()
        {
            if (main != null)
                main.Dispose();
            string directory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = oldDirectory;
            // Recursive delete also removes services.tsv, services.xml and anything a dialog
            // saved.
            Directory.Delete(directory, true);
        }

        [Fact]
        public void StartListsTheWatchedInstalledServicesByDisplayName()
        {
            Open();
            Assert.Equal(new[] { "Print Spooler", "Windows Time", "Windows Update", "Remote Registry" }, Listed(main.serviceList));
        }

        [Fact]
        public void SelectingAServiceShowsItsStatusModeAndActions()
        {
            Open();
            Select("Print Spooler");
            Assert.Equal("Service is Running", main.toolStripStatusLabel1.Text);
            Assert.Equal("Automatic", main.startMode.Text);
            // Running, stoppable, not pausable: Start off, Stop on, Pause off, Restart on.
            Assert.Equal("-+-+", Buttons());

            Select("Remote Registry");
            Assert.Equal("Disabled", main.startMode.Text);
            // A disabled service that is stopped cannot start, so nothing is enabled.
            Assert.Equal("----", Buttons());

            // A watched service that is no longer installed disables every action.
            Select("Windows Time");
            // The table is rewritten without W32Time, so the selected service is no longer
            // installed.
            File.WriteAllText("services.tsv", "Spooler\tPrint Spooler\tAuto\tRunning\ttrue\tfalse\n");
            main.refreshStatusToolStripMenuItem.PerformClick();
            Assert.Equal("----", Buttons());
        }

        [Fact]
        public void StartServiceRunsIt()
        {
            Open();
            Select("Windows Time");
            main.startButton.PerformClick();
            Assert.Equal("Running", Row("W32Time")[3]);
            // After starting, Pause is enabled because W32Time's row allows pause and continue.
            Assert.Equal("-+++", Buttons());
        }

        [Fact]
        public void StopServiceStopsIt()
        {
            Open();
            Select("Print Spooler");
            main.stopButton.PerformClick();
            Assert.Equal("Stopped", Row("Spooler")[3]);
            Assert.Equal("+---", Buttons());
        }

        [Fact]
        public void PauseServiceContinuesAndPausesIt()
        {
            Open();
            Select("Windows Update");
            // On a paused service the button continues it and is then expected to read "Pause
            // Service".
            main.pauseButton.PerformClick();
            Assert.Equal("Running", Row("wuauserv")[3]);
            Assert.Equal("Pause Service", main.pauseButton.Text);
            Assert.Equal("-+++", Buttons());

            main.pauseButton.PerformClick();
            Assert.Equal("Paused", Row("wuauserv")[3]);
            Assert.Equal("Un-Pause Service", main.pauseButton.Text);
            // Paused: only the pause button, now labelled "Un-Pause Service", stays enabled.
            Assert.Equal("--+-", Buttons());
        }

        [Fact]
        public void RestartServiceStopsAndStartsIt()
        {
            Open();
            Select("Print Spooler");
            DateTime before = new DateTime(2000, 1, 1);
            // The stubs write the whole file on every change, so any stop or start moves the write
            // time past this fixed date.
            File.SetLastWriteTime("services.tsv", before);
            main.restartButton.PerformClick();
            // Running before and after: the table's write time shows that it was stopped and started.
            Assert.Equal("Running", Row("Spooler")[3]);
            Assert.True(File.GetLastWriteTime("services.tsv") > before);
        }

        [Fact]
        public void RefreshStatusShowsAChangeMadeOutside()
        {
            Open();
            Select("Windows Time");
            // Changed outside the program, with no click in the window.
            File.WriteAllText("services.tsv", "W32Time\tWindows Time\tManual\tRunning\ttrue\ttrue\n");
            main.refreshStatusToolStripMenuItem.PerformClick();
            Assert.Equal("Service is Running", main.toolStripStatusLabel1.Text);
            Assert.Equal("-+++", Buttons());
        }

        [Fact]
        public void SetModeChangesTheStartMode()
        {
            Open();
            Select("Print Spooler");
            // "Manual" is taken unchanged by the stub's ChangeStartMode, while the table's "Auto"
            // is expected to show as "Automatic".
            main.startMode.SelectedItem = "Manual";
            main.setMode.PerformClick();
            Assert.Equal("Manual", Row("Spooler")[2]);
            Assert.Equal("Manual", main.startMode.Text);
        }

        [Fact]
        public void AddServiceWatchesTheSelectedServices()
        {
            // Only Windows Time is watched, so the dialog should offer the other four installed
            // services.
            Watch("Windows Time");
            // An ampersand in the display name checks that it comes back unchanged after a save to
            // services.xml and a reload.
            File.AppendAllText("services.tsv", "Fax\tFax & Scan\tManual\tStopped\ttrue\ttrue\n");
            // A leftover of an earlier failed save must not stop the next one.
            File.WriteAllText("services2.xml", "");
            Open();
            AddServiceForm dialog = new AddServiceForm(main);
            dialog.Show();
            ListBox list = Field<ListBox>(dialog, "AddServiceList");
            // Expected in alphabetical order, with the watched Windows Time left out.
            Assert.Equal(new[] { "Fax & Scan", "Print Spooler", "Remote Registry", "Windows Update" }, Listed(list));

            Field<Button>(dialog, "addSelectAll").PerformClick();
            Assert.Equal(4, list.SelectedItems.Count);
            Field<Button>(dialog, "AddServiceButton").PerformClick();

            // The main list is read back from services.xml.
            Assert.Equal(new[] { "Fax & Scan", "Print Spooler", "Remote Registry", "Windows Time", "Windows Update" }, Listed(main.serviceList));
            // Both temporary save files are expected gone, including the services2.xml left over
            // before the save.
            Assert.False(File.Exists("services1.xml") || File.Exists("services2.xml"));
        }

        [Fact]
        public void RemoveServiceDropsTheSelectedServices()
        {
            Watch("Print Spooler", "Windows Time");
            Open();
            Select("Print Spooler");
            RemoveServiceForm dialog = new RemoveServiceForm(main);
            dialog.Show();
            ListBox list = Field<ListBox>(dialog, "RemoveServiceList");
            Assert.Equal(new[] { "Print Spooler", "Windows Time" }, Listed(list));
            // Index 1 is Windows Time.
            list.SetSelected(1, true);
            Field<Button>(dialog, "RemoveServiceButton").PerformClick();
            Assert.Equal(new[] { "Print Spooler" }, Listed(main.serviceList));

            Select("Print Spooler");
            dialog = new RemoveServiceForm(main);
            dialog.Show();
            Field<Button>(dialog, "removeSelectAll").PerformClick();
            Field<Button>(dialog, "RemoveServiceButton").PerformClick();
            Assert.Empty(main.serviceList.Items);
            // With no watched service left, every action is expected to be disabled.
            Assert.Equal("----", Buttons());
            Assert.False(File.Exists("services1.xml") || File.Exists("services2.xml"));
        }

        /// <summary>
        /// Program.Main shows the window, which starts minimized and so hides itself; a window
        /// manager's minimize takes the same path.
        /// </summary>
        [Fact]
        public void MinimizedWindowHidesInTheTrayAndTheTrayIconRestoresIt()
        {
            main = new Main();
            main.Show();
            // The window is expected hidden straight after Show.
            Assert.False(main.Visible);
            DoubleClickTrayIcon();
            Assert.True(main.Visible);
            // Restoring from the tray should also leave the minimized state.
            Assert.Equal(FormWindowState.Normal, main.WindowState);
        }

        /// <summary>
        /// Starts the program's window as Program.Main does, then opens it from the tray icon.
        /// </summary>
        private void Open()
        {
            main = new Main();
            main.Show();
            DoubleClickTrayIcon();
        }

        private void DoubleClickTrayIcon()
        {
            // NotifyIcon has no public way to raise DoubleClick, so the private handler is invoked
            // with the icon as sender.
            typeof(Main).GetMethod("notifyIcon1_DoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(main, new object[] { main.notifyIcon1, EventArgs.Empty });
        }

        private void Select(string displayName)
        {
            // FindStringExact ignores case and gives -1 when no item matches, which clears the
            // selection.
            main.serviceList.SelectedIndex = main.serviceList.FindStringExact(displayName);
        }

        /// <summary>
        /// Start, Stop, Pause and Restart, each as + when enabled and - when not.
        /// </summary>
        private string Buttons()
        {
            string s = "";
            foreach (Button b in new[] { main.startButton, main.stopButton, main.pauseButton, main.restartButton })
                s += b.Enabled ? "+" : "-";
            return s;
        }

        private static void Watch(params string[] displayNames)
        {
            // One service element per name in the order given; writing replaces the constructor's
            // list when a test calls Watch again.
            string xml = "<xml>\n<serviceList>\n";
            foreach (string name in displayNames)
                xml += "\t<service>" + name + "</service>\n";
            File.WriteAllText("services.xml", xml + "</serviceList>\n</xml>\n");
        }

        private static string[] Row(string keyName)
        {
            foreach (string line in File.ReadAllLines("services.tsv"))
            {
                // The tab after the key keeps "Spooler" from matching a longer key with the same
                // start; this match is case-sensitive, unlike the stub's Find, and gives null when
                // no line matches.
                if (line.StartsWith(keyName + "\t"))
                    return line.Split('\t');
            }
            return null;
        }

        private static string[] Listed(ListBox list)
        {
            string[] names = new string[list.Items.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = list.GetItemText(list.Items[i]);
            return names;
        }

        private static T Field<T>(object form, string name)
        {
            // GetField gives null for a wrong name, so GetValue then throws
            // NullReferenceException.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
