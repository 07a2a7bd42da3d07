namespace norremex.branerex.psb.HomeServer.ControlCentre
{
    partial class MCPCSetting
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox pnlMCPBodyText;
        private System.Windows.Forms.Label lblMCPPath;
        private System.Windows.Forms.Label txtMCPServerPath;
        private System.Windows.Forms.Label lblMCPHeading;
        private System.Windows.Forms.PictureBox picFooter;
        private System.Windows.Forms.Button btnMCPCancel;
        private System.Windows.Forms.Button btnMCPDone;
        private System.Windows.Forms.RadioButton rdEnable;
        private System.Windows.Forms.RadioButton rdDisable;
        private System.ServiceProcess.ServiceController serviceController1;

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
            System.Windows.Forms.TextBox txtMCPDescription;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MCPCSetting));
            this.pnlMCPBodyText = new System.Windows.Forms.GroupBox();
            this.rdEnable = new System.Windows.Forms.RadioButton();
            this.rdDisable = new System.Windows.Forms.RadioButton();
            this.lblMCPPath = new System.Windows.Forms.Label();
            this.txtMCPServerPath = new System.Windows.Forms.Label();
            this.lblMCPHeading = new System.Windows.Forms.Label();
            this.picFooter = new System.Windows.Forms.PictureBox();
            this.btnMCPCancel = new System.Windows.Forms.Button();
            this.btnMCPDone = new System.Windows.Forms.Button();
            this.serviceController1 = new System.ServiceProcess.ServiceController();
            txtMCPDescription = new System.Windows.Forms.TextBox();
            this.pnlMCPBodyText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFooter)).BeginInit();
            this.SuspendLayout();
            // 
            // txtMCPDescription
            // 
            txtMCPDescription.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            txtMCPDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            txtMCPDescription.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            txtMCPDescription.ImeMode = System.Windows.Forms.ImeMode.Off;
            txtMCPDescription.Location = new System.Drawing.Point(50, 58);
            txtMCPDescription.Multiline = true;
            txtMCPDescription.Name = "txtMCPDescription";
            txtMCPDescription.Size = new System.Drawing.Size(391, 73);
            txtMCPDescription.TabIndex = 1;
            txtMCPDescription.TabStop = false;
            txtMCPDescription.Text = resources.GetString("txtMCPDescription.Text");
            // 
            // pnlMCPBodyText
            // 
            this.pnlMCPBodyText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pnlMCPBodyText.Controls.Add(this.rdEnable);
            this.pnlMCPBodyText.Controls.Add(this.rdDisable);
            this.pnlMCPBodyText.Controls.Add(this.lblMCPPath);
            this.pnlMCPBodyText.Controls.Add(this.txtMCPServerPath);
            this.pnlMCPBodyText.Controls.Add(txtMCPDescription);
            this.pnlMCPBodyText.Controls.Add(this.lblMCPHeading);
            this.pnlMCPBodyText.Location = new System.Drawing.Point(2, 38);
            this.pnlMCPBodyText.Name = "pnlMCPBodyText";
            this.pnlMCPBodyText.Size = new System.Drawing.Size(549, 247);
            this.pnlMCPBodyText.TabIndex = 11;
            this.pnlMCPBodyText.TabStop = false;
            // 
            // rdEnable
            // 
            this.rdEnable.AutoSize = true;
            this.rdEnable.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rdEnable.Location = new System.Drawing.Point(200, 138);
            this.rdEnable.Name = "rdEnable";
            this.rdEnable.Size = new System.Drawing.Size(66, 20);
            this.rdEnable.TabIndex = 32;
            this.rdEnable.TabStop = true;
            this.rdEnable.Text = "Enable";
            this.rdEnable.UseVisualStyleBackColor = true;
            // 
            // rdDisable
            // 
            this.rdDisable.AutoSize = true;
            this.rdDisable.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rdDisable.Location = new System.Drawing.Point(198, 162);
            this.rdDisable.Name = "rdDisable";
            this.rdDisable.Size = new System.Drawing.Size(69, 20);
            this.rdDisable.TabIndex = 31;
            this.rdDisable.TabStop = true;
            this.rdDisable.Text = "Disable";
            this.rdDisable.UseVisualStyleBackColor = true;
            // 
            // lblMCPPath
            // 
            this.lblMCPPath.AutoSize = true;
            this.lblMCPPath.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMCPPath.Location = new System.Drawing.Point(188, 209);
            this.lblMCPPath.Name = "lblMCPPath";
            this.lblMCPPath.Size = new System.Drawing.Size(110, 16);
            this.lblMCPPath.TabIndex = 24;
            this.lblMCPPath.Text = "<offload location>";
            // 
            // txtMCPServerPath
            // 
            this.txtMCPServerPath.AutoSize = true;
            this.txtMCPServerPath.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtMCPServerPath.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtMCPServerPath.Location = new System.Drawing.Point(47, 185);
            this.txtMCPServerPath.Name = "txtMCPServerPath";
            this.txtMCPServerPath.Size = new System.Drawing.Size(439, 16);
            this.txtMCPServerPath.TabIndex = 23;
            this.txtMCPServerPath.Text = "Your Media Center recorded TV files will be shared on the server at:";
            // 
            // lblMCPHeading
            // 
            this.lblMCPHeading.AutoSize = true;
            this.lblMCPHeading.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMCPHeading.Location = new System.Drawing.Point(143, 23);
            this.lblMCPHeading.Name = "lblMCPHeading";
            this.lblMCPHeading.Size = new System.Drawing.Size(262, 19);
            this.lblMCPHeading.TabIndex = 0;
            this.lblMCPHeading.Text = "Media Center PC Offload Settings";
            // 
            // picFooter
            // 
            this.picFooter.Image = global::DoTask.Properties.Resources.footer_empty;
            this.picFooter.Location = new System.Drawing.Point(0, 287);
            this.picFooter.Name = "picFooter";
            this.picFooter.Size = new System.Drawing.Size(552, 101);
            this.picFooter.TabIndex = 12;
            this.picFooter.TabStop = false;
            // 
            // btnMCPCancel
            // 
            this.btnMCPCancel.Location = new System.Drawing.Point(379, 315);
            this.btnMCPCancel.Name = "btnMCPCancel";
            this.btnMCPCancel.Size = new System.Drawing.Size(64, 23);
            this.btnMCPCancel.TabIndex = 14;
            this.btnMCPCancel.Text = "Cancel";
            this.btnMCPCancel.UseVisualStyleBackColor = true;
            this.btnMCPCancel.Click += new System.EventHandler(this.btnMCPCancel_Click);
            // 
            // btnMCPDone
            // 
            this.btnMCPDone.Location = new System.Drawing.Point(453, 315);
            this.btnMCPDone.Name = "btnMCPDone";
            this.btnMCPDone.Size = new System.Drawing.Size(64, 23);
            this.btnMCPDone.TabIndex = 13;
            this.btnMCPDone.Text = "Done";
            this.btnMCPDone.UseVisualStyleBackColor = true;
            this.btnMCPDone.Click += new System.EventHandler(this.btnMCPDone_Click);
            // 
            // MCPCSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(552, 388);
            this.Controls.Add(this.btnMCPCancel);
            this.Controls.Add(this.btnMCPDone);
            this.Controls.Add(this.picFooter);
            this.Controls.Add(this.pnlMCPBodyText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MCPCSetting";
            this.Text = "frmMCPCSetting";
            this.Load += new System.EventHandler(this.MCPCSetting_Load);
            this.pnlMCPBodyText.ResumeLayout(false);
            this.pnlMCPBodyText.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFooter)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
