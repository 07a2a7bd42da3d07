namespace norremex.branerex.psb.HomeServer.ControlCentre
{
    partial class DoTaskMain
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnlItuneTaskbar;
        public System.Windows.Forms.Label lblItuneHeader;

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
            this.pnlItuneTaskbar = new System.Windows.Forms.Panel();
            this.lblItuneHeader = new System.Windows.Forms.Label();
            this.pnlItuneTaskbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlItuneTaskbar
            // 
            this.pnlItuneTaskbar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.pnlItuneTaskbar.Controls.Add(this.lblItuneHeader);
            this.pnlItuneTaskbar.Location = new System.Drawing.Point(1, 0);
            this.pnlItuneTaskbar.Name = "pnlItuneTaskbar";
            this.pnlItuneTaskbar.Size = new System.Drawing.Size(553, 46);
            this.pnlItuneTaskbar.TabIndex = 11;
            this.pnlItuneTaskbar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnlItuneTaskbar_MouseDown);
            // 
            // lblItuneHeader
            // 
            this.lblItuneHeader.AutoSize = true;
            this.lblItuneHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblItuneHeader.ForeColor = System.Drawing.SystemColors.WindowText;
            this.lblItuneHeader.Location = new System.Drawing.Point(113, 12);
            this.lblItuneHeader.Name = "lblItuneHeader";
            this.lblItuneHeader.Size = new System.Drawing.Size(206, 20);
            this.lblItuneHeader.TabIndex = 2;
            this.lblItuneHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblItuneHeader_MouseDown);
            // 
            // DoTaskMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.ClientSize = new System.Drawing.Size(557, 430);
            this.Controls.Add(this.pnlItuneTaskbar);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.IsMdiContainer = true;
            this.Name = "DoTaskMain";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "iTunes Settings";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MDIMain_Load);
            this.pnlItuneTaskbar.ResumeLayout(false);
            this.pnlItuneTaskbar.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
