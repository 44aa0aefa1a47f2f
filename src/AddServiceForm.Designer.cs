namespace Custom_Service_Manager
{
    partial class AddServiceForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddServiceForm));
            this.AddServiceList = new System.Windows.Forms.ListBox();
            this.AddServiceLabel = new System.Windows.Forms.Label();
            this.AddServiceButton = new System.Windows.Forms.Button();
            this.addSelectAll = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // AddServiceList
            // 
            this.AddServiceList.FormattingEnabled = true;
            this.AddServiceList.Location = new System.Drawing.Point(5, 38);
            this.AddServiceList.Name = "AddServiceList";
            this.AddServiceList.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.AddServiceList.Size = new System.Drawing.Size(275, 212);
            this.AddServiceList.TabIndex = 0;
            // 
            // AddServiceLabel
            // 
            this.AddServiceLabel.AutoSize = true;
            this.AddServiceLabel.Location = new System.Drawing.Point(2, 13);
            this.AddServiceLabel.Name = "AddServiceLabel";
            this.AddServiceLabel.Size = new System.Drawing.Size(78, 13);
            this.AddServiceLabel.TabIndex = 1;
            this.AddServiceLabel.Text = "Add A Service:";
            // 
            // AddServiceButton
            // 
            this.AddServiceButton.Location = new System.Drawing.Point(200, 9);
            this.AddServiceButton.Name = "AddServiceButton";
            this.AddServiceButton.Size = new System.Drawing.Size(80, 20);
            this.AddServiceButton.TabIndex = 2;
            this.AddServiceButton.Text = "Add";
            this.AddServiceButton.UseVisualStyleBackColor = true;
            this.AddServiceButton.Click += new System.EventHandler(this.AddServiceButton_Click);
            // 
            // addSelectAll
            // 
            this.addSelectAll.Location = new System.Drawing.Point(114, 9);
            this.addSelectAll.Name = "addSelectAll";
            this.addSelectAll.Size = new System.Drawing.Size(80, 20);
            this.addSelectAll.TabIndex = 3;
            this.addSelectAll.Text = "Select All";
            this.addSelectAll.UseVisualStyleBackColor = true;
            this.addSelectAll.Click += new System.EventHandler(this.addSelectAll_Click);
            // 
            // AddServiceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.addSelectAll);
            this.Controls.Add(this.AddServiceButton);
            this.Controls.Add(this.AddServiceLabel);
            this.Controls.Add(this.AddServiceList);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(300, 300);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 300);
            this.Name = "AddServiceForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Add Service";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox AddServiceList;
        private System.Windows.Forms.Label AddServiceLabel;
        private System.Windows.Forms.Button AddServiceButton;
        private System.Windows.Forms.Button addSelectAll;
    }
}
