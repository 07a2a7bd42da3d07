namespace norremex.branerex.psb.HomeServer.ControlCentre
{
    partial class iTuneSetting
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox pnliTuneBodyText;
        private System.Windows.Forms.Label lbliTuneHeading;
        private System.Windows.Forms.Label lbliTuneText;
        private System.Windows.Forms.PictureBox picFooter;
        private System.Windows.Forms.Button btniTuneCancel;
        private System.Windows.Forms.Button btniTuneDone;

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
            this.pnliTuneBodyText = new System.Windows.Forms.GroupBox();
            this.lbliTuneHeading = new System.Windows.Forms.Label();
            this.lbliTuneText = new System.Windows.Forms.Label();
            this.picFooter = new System.Windows.Forms.PictureBox();
            this.btniTuneCancel = new System.Windows.Forms.Button();
            this.btniTuneDone = new System.Windows.Forms.Button();
            this.pnliTuneBodyText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFooter)).BeginInit();
            this.SuspendLayout();
            // 
            // pnliTuneBodyText
            // 
            this.pnliTuneBodyText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pnliTuneBodyText.Controls.Add(this.lbliTuneText);
            this.pnliTuneBodyText.Controls.Add(this.lbliTuneHeading);
            this.pnliTuneBodyText.Location = new System.Drawing.Point(2, 38);
            this.pnliTuneBodyText.Name = "pnliTuneBodyText";
            this.pnliTuneBodyText.Size = new System.Drawing.Size(549, 247);
            this.pnliTuneBodyText.TabIndex = 11;
            this.pnliTuneBodyText.TabStop = false;
            // 
            // lbliTuneHeading
            // 
            this.lbliTuneHeading.AutoSize = true;
            this.lbliTuneHeading.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbliTuneHeading.Location = new System.Drawing.Point(175, 23);
            this.lbliTuneHeading.Name = "lbliTuneHeading";
            this.lbliTuneHeading.Size = new System.Drawing.Size(198, 19);
            this.lbliTuneHeading.TabIndex = 0;
            this.lbliTuneHeading.Text = "iTunes Music Settings";
            // 
            // lbliTuneText
            // 
            this.lbliTuneText.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbliTuneText.Location = new System.Drawing.Point(50, 70);
            this.lbliTuneText.Name = "lbliTuneText";
            this.lbliTuneText.Size = new System.Drawing.Size(450, 60);
            this.lbliTuneText.TabIndex = 1;
            this.lbliTuneText.Text = "Click Done to copy the music and playlists of this computer's iTunes library to the server's Music share.";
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
            // btniTuneCancel
            // 
            this.btniTuneCancel.Location = new System.Drawing.Point(379, 315);
            this.btniTuneCancel.Name = "btniTuneCancel";
            this.btniTuneCancel.Size = new System.Drawing.Size(64, 23);
            this.btniTuneCancel.TabIndex = 14;
            this.btniTuneCancel.Text = "Cancel";
            this.btniTuneCancel.UseVisualStyleBackColor = true;
            this.btniTuneCancel.Click += new System.EventHandler(this.btniTuneCancel_Click);
            // 
            // btniTuneDone
            // 
            this.btniTuneDone.Location = new System.Drawing.Point(453, 315);
            this.btniTuneDone.Name = "btniTuneDone";
            this.btniTuneDone.Size = new System.Drawing.Size(64, 23);
            this.btniTuneDone.TabIndex = 13;
            this.btniTuneDone.Text = "Done";
            this.btniTuneDone.UseVisualStyleBackColor = true;
            this.btniTuneDone.Click += new System.EventHandler(this.btniTuneDone_Click);
            // 
            // iTuneSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(552, 388);
            this.Controls.Add(this.btniTuneCancel);
            this.Controls.Add(this.btniTuneDone);
            this.Controls.Add(this.picFooter);
            this.Controls.Add(this.pnliTuneBodyText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "iTuneSetting";
            this.Text = "iTuneSetting";
            this.pnliTuneBodyText.ResumeLayout(false);
            this.pnliTuneBodyText.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFooter)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
