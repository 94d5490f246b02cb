namespace Setup
{
    partial class PictureViewerView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;
        public PictureBox PBHost;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            PBHost = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)PBHost).BeginInit();
            SuspendLayout();
            // 
            // PBHost
            // 
            PBHost.Dock = DockStyle.Fill;
            PBHost.Location = new Point(0, 0);
            PBHost.Name = "PBHost";
            PBHost.Size = new Size(806, 501);
            PBHost.SizeMode = PictureBoxSizeMode.Zoom;
            PBHost.TabIndex = 0;
            PBHost.TabStop = false;
            // 
            // PictureViewerView
            // 
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(806, 501);
            Controls.Add(PBHost);
            MinimizeBox = false;
            Name = "PictureViewerView";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            WindowState = FormWindowState.Maximized;
            Load += PictureViewerView_Load;
            ((System.ComponentModel.ISupportInitialize)PBHost).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
