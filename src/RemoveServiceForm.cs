/*
 * Shows the entries of the main window's service list in a fixed-size dialog. The user selects
 * entries and removes them, and the remaining entries are written back to services.xml. The new
 * file is first written to services1.xml, then swapped in while the old file is kept as
 * services2.xml until the swap is complete, and then the main list is rebuilt.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;
using TheVaultLib;
using System.Management;

namespace Custom_Service_Manager
{
    public class RemoveServiceForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ListBox RemoveServiceList;
        private Label RemoveServiceLabel;
        private Button RemoveServiceButton;
        private Button removeSelectAll;
        private Main owner;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RemoveServiceForm));
            this.RemoveServiceList = new ListBox();
            this.RemoveServiceLabel = new Label();
            this.RemoveServiceButton = new Button();
            this.removeSelectAll = new Button();
            this.SuspendLayout();
            // 
            // RemoveServiceList
            // 
            this.RemoveServiceList.FormattingEnabled = true;
            this.RemoveServiceList.Location = new System.Drawing.Point(5, 38);
            this.RemoveServiceList.Name = "RemoveServiceList";
            this.RemoveServiceList.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.RemoveServiceList.Size = new System.Drawing.Size(275, 212);
            this.RemoveServiceList.TabIndex = 0;
            // 
            // RemoveServiceLabel
            // 
            this.RemoveServiceLabel.AutoSize = true;
            this.RemoveServiceLabel.Location = new System.Drawing.Point(2, 13);
            this.RemoveServiceLabel.Name = "RemoveServiceLabel";
            this.RemoveServiceLabel.Size = new System.Drawing.Size(89, 13);
            this.RemoveServiceLabel.TabIndex = 1;
            this.RemoveServiceLabel.Text = "Remove Service:";
            // 
            // RemoveServiceButton
            // 
            this.RemoveServiceButton.Location = new System.Drawing.Point(200, 9);
            this.RemoveServiceButton.Name = "RemoveServiceButton";
            this.RemoveServiceButton.Size = new System.Drawing.Size(80, 20);
            this.RemoveServiceButton.TabIndex = 2;
            this.RemoveServiceButton.Text = "Remove";
            this.RemoveServiceButton.UseVisualStyleBackColor = true;
            this.RemoveServiceButton.Click += new System.EventHandler(this.RemoveServiceButton_Click);
            // 
            // removeSelectAll
            // 
            this.removeSelectAll.Location = new System.Drawing.Point(114, 9);
            this.removeSelectAll.Name = "removeSelectAll";
            this.removeSelectAll.Size = new System.Drawing.Size(80, 20);
            this.removeSelectAll.TabIndex = 3;
            this.removeSelectAll.Text = "Select All";
            this.removeSelectAll.UseVisualStyleBackColor = true;
            this.removeSelectAll.Click += new System.EventHandler(this.removeSelectAll_Click);
            // 
            // RemoveServiceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.removeSelectAll);
            this.Controls.Add(this.RemoveServiceButton);
            this.Controls.Add(this.RemoveServiceLabel);
            this.Controls.Add(this.RemoveServiceList);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(300, 300);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 300);
            this.Name = "RemoveServiceForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Remove Service";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// The owner is stored before the list is filled from it. Each entry is copied as its
        /// ToString text, and that text is later written to services.xml, so it has to match a
        /// display name for the entry to survive the reload.
        /// </summary>
        public RemoveServiceForm(Main Owner)
        {
            this.owner = Owner;
            InitializeComponent();
            for (int i = 0; i < owner.serviceList.Items.Count; i++)
                RemoveServiceList.Items.Add(owner.serviceList.Items[i].ToString());
        }

        private void RemoveServiceButton_Click(object sender, EventArgs e)
        {
            // With nothing selected the click does nothing.
            if (RemoveServiceList.SelectedItems.Count > 0)
            {
                // Leftover temporary files are removed first, because File.Move below fails if its
                // destination already exists.
                try { File.Delete("services1.xml"); }
                catch { }
                try { File.Delete("services2.xml"); }
                catch { }
                // Always removes selected item 0, because every removal shrinks SelectedItems; the
                // loop ends when no selection is left.
                while (RemoveServiceList.SelectedItems.Count > 0)
                    RemoveServiceList.Items.Remove(RemoveServiceList.SelectedItems[0]);
                if (RemoveServiceList.Items.Count == 0)
                    owner.setButtonDisabledAll();
                StreamWriter writer = null;
                try
                {
                    //create an XML file
                    writer = new StreamWriter("services1.xml", false);
                    writer.Write("<xml>\r\n");
                    writer.Write("<serviceList>\r\n");
                    for (int i = 0; i < RemoveServiceList.Items.Count; i++)
                        writer.Write("\t<service>" + System.Security.SecurityElement.Escape(RemoveServiceList.Items[i].ToString()) + "</service>\r\n");
                    writer.Write("</serviceList>\r\n");
                    writer.Write("</xml>\r\n");
                    writer.Close();
                    // The old file is set aside before the new one takes its name, so at every
                    // point one of the files still holds a full list.
                    File.Move("services.xml", "services2.xml");
                    File.Move("services1.xml", "services.xml");
                    File.Delete("services2.xml");
                    // Reloads the main list from the new file before the dialog closes.
                    owner.InitializeServiceList();
                    this.Close();
                }
                catch (Exception er)
                {
                    MessageBox.Show(er.Message + "\n" + er.StackTrace);
                    // writer is still null if the StreamWriter could not be created; that error is
                    // swallowed here along with any others.
                    try { writer.Close(); }
                    catch { }
                    try { File.Delete("services1.xml"); }
                    catch { }
                    // services2.xml still holds the old list when services.xml is gone; put it back.
                    try { if (!File.Exists("services.xml")) File.Move("services2.xml", "services.xml"); File.Delete("services2.xml"); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// The list uses MultiSimple selection, so adding every item to SelectedItems selects them
        /// all at once.
        /// </summary>
        private void removeSelectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < RemoveServiceList.Items.Count; i++)
                RemoveServiceList.SelectedItems.Add(RemoveServiceList.Items[i]);
        }
    }
}
