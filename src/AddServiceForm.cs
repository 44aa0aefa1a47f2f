/*
 * Lists every installed Windows service not already on the owner's watch list, sorted by display
 * name, lets the user pick several, and saves them. Saving writes the owner's current names plus
 * the picked ones into a new services1.xml, then swaps it in for services.xml with services2.xml
 * as a backup, and asks the owner to reload its list. The constructor reads owner.serviceList, so
 * the owner's list must be filled before this form is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceProcess;
using System.Windows.Forms;
using System.IO;

namespace Custom_Service_Manager
{
    public partial class AddServiceForm : Form
    {
        private Main owner;

        public AddServiceForm(Main Owner)
        {
            owner = Owner;  
            InitializeComponent();
            ServiceController[] services = ServiceController.GetServices();
            List<ServiceController> l = new List<ServiceController>(services);
            l.Sort(delegate(ServiceController s1, ServiceController s2) { return s1.DisplayName.CompareTo(s2.DisplayName); });
            foreach (ServiceController controller in l)
            {
                bool onWatchList = false;
                // The match ignores case, so a service the watch list names as "print spooler" is
                // left out when its display name is "Print Spooler".
                for (int i = 0; i < owner.serviceList.Items.Count; i++)
                {
                    if (owner.serviceList.Items[i].ToString().ToLower() == controller.DisplayName.ToLower())
                    {
                        onWatchList = true;
                        break;
                    }
                }
                if (!onWatchList)
                {
                    AddServiceList.Items.Add(controller.DisplayName);
                }
            }
        }

        private void AddServiceButton_Click(object sender, EventArgs e)
        {
            if (AddServiceList.SelectedItems.Count > 0)
            {
                try
                {
                    // Leftovers from an earlier failed save are removed first, because File.Move
                    // to services2.xml would throw if that file already existed.
                    File.Delete("services1.xml");
                }
                catch { }
                
                try
                {
                    File.Delete("services2.xml");
                }
                catch{}
                StreamWriter writer = null;
                try
                {
                    List<string> l = new List<string>();
                    for (int i = 0; i < owner.serviceList.Items.Count; i++)
                    {
                        l.Add(owner.serviceList.Items[i].ToString());
                    }
                    foreach (object o in AddServiceList.SelectedItems)
                    {
                        l.Add((string)o);
                    }
                    // The owner's names and the picked names are merged and sorted together, so
                    // the saved file stays in one ordinal-free, culture-compare order.
                    l.Sort(delegate(string s1, string s2) { return s1.CompareTo(s2); });
                    IEnumerator<string> names = l.GetEnumerator();

                    if (l.Count == 0)
                    {
                        owner.setButtonDisabledAll();
                    }

                    writer = new StreamWriter("services1.xml", false);

                    writer.Write("<xml>\r\n");
                    writer.Write("<serviceList>\r\n");

                    while (names.MoveNext())
                    {
                        // Escape keeps names such as "A & B" well-formed by writing "A &amp; B".
                        writer.Write("\t<service>" + System.Security.SecurityElement.Escape(names.Current) + "</service>\r\n");
                    }
                    writer.WriteLine("</serviceList>\r\n");
                    writer.WriteLine("</xml>");
                    writer.Close();

                    // The old file is moved aside before the new one takes its name. If
                    // services.xml is missing, this Move throws and the catch restores nothing.
                    File.Move("services.xml","services2.xml");
                    File.Move("services1.xml","services.xml");
                    File.Delete("services2.xml");

                    owner.InitializeServiceList();

                    Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
                    // The writer is still null when the failure happens before it is created, and
                    // the empty catch absorbs that.
                    try { writer.Close(); } catch { }
                    try { File.Delete("services1.xml"); } catch { }
                    // services2.xml still holds the old list when services.xml is gone; put it back.
                    try { if (!File.Exists("services.xml")) File.Move("services2.xml", "services.xml"); File.Delete("services2.xml"); } catch { }
                }
            }
        }

        private void addSelectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < AddServiceList.Items.Count; i++)
            {
                // Adding each item to SelectedItems selects them all, since the list allows
                // multiple selection.
                AddServiceList.SelectedItems.Add(AddServiceList.Items[i]);
            }
        }


    }
}
