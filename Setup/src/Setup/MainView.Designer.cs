namespace Setup
{
    partial class MainView
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer? components = null;

        private PictureBox pictureBoxIcon;
        private Label lblTitle;
        private ComboBox cmbLanguages;
        private Button btnOk;
        private Button btnClose;
        private Label lblInstallPath;
        private TextBox InstallPath;
        private Label SelectInstallPath;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainView));
            pictureBoxIcon = new PictureBox();
            lblTitle = new Label();
            cmbLanguages = new ComboBox();
            btnOk = new Button();
            btnClose = new Button();
            lblInstallPath = new Label();
            InstallPath = new TextBox();
            SelectInstallPath = new Label();
            ((System.ComponentModel.ISupportInitialize)pictureBoxIcon).BeginInit();
            SuspendLayout();
            // 
            // pictureBoxIcon
            // 
            pictureBoxIcon.Dock = DockStyle.Left;
            pictureBoxIcon.Image = (Image)resources.GetObject("pictureBoxIcon.Image");
            pictureBoxIcon.Location = new Point(0, 0);
            pictureBoxIcon.Margin = new Padding(5);
            pictureBoxIcon.Name = "pictureBoxIcon";
            pictureBoxIcon.Size = new Size(55, 173);
            pictureBoxIcon.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBoxIcon.TabIndex = 3;
            pictureBoxIcon.TabStop = false;
            // 
            // lblTitle
            // 
            lblTitle.AutoEllipsis = true;
            lblTitle.Font = new Font("Microsoft YaHei UI", 9F);
            lblTitle.Location = new Point(71, 6);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new Size(258, 41);
            lblTitle.TabIndex = 4;
            lblTitle.Text = "请选择安装期间要使用的语言";
            lblTitle.TextAlign = ContentAlignment.BottomLeft;
            // 
            // cmbLanguages
            // 
            cmbLanguages.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbLanguages.FormattingEnabled = true;
            cmbLanguages.Location = new Point(71, 50);
            cmbLanguages.Name = "cmbLanguages";
            cmbLanguages.Size = new Size(258, 25);
            cmbLanguages.TabIndex = 5;
            cmbLanguages.SelectedIndexChanged += cmbLanguages_SelectedIndexChanged;
            // 
            // btnOk
            // 
            btnOk.Location = new Point(143, 136);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(88, 30);
            btnOk.TabIndex = 6;
            btnOk.Text = "确定";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += btnOk_Click;
            // 
            // btnClose
            // 
            btnClose.Location = new Point(240, 136);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(88, 30);
            btnClose.TabIndex = 7;
            btnClose.Text = "取消";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += Close_Click;
            // 
            // lblInstallPath
            // 
            lblInstallPath.AutoSize = true;
            lblInstallPath.Font = new Font("Microsoft YaHei UI", 9F);
            lblInstallPath.Location = new Point(71, 83);
            lblInstallPath.Name = "lblInstallPath";
            lblInstallPath.Size = new Size(56, 17);
            lblInstallPath.TabIndex = 8;
            lblInstallPath.Text = "安装路径";
            lblInstallPath.TextAlign = ContentAlignment.BottomLeft;
            // 
            // InstallPath
            // 
            InstallPath.BorderStyle = BorderStyle.FixedSingle;
            InstallPath.Location = new Point(71, 102);
            InstallPath.Name = "InstallPath";
            InstallPath.ReadOnly = true;
            InstallPath.Size = new Size(258, 23);
            InstallPath.TabIndex = 9;
            // 
            // SelectInstallPath
            // 
            SelectInstallPath.BackColor = SystemColors.Highlight;
            SelectInstallPath.Font = new Font("Microsoft YaHei UI", 9F, FontStyle.Bold);
            SelectInstallPath.ForeColor = Color.White;
            SelectInstallPath.Location = new Point(288, 102);
            SelectInstallPath.Name = "SelectInstallPath";
            SelectInstallPath.Size = new Size(41, 23);
            SelectInstallPath.TabIndex = 10;
            SelectInstallPath.Text = "•••";
            SelectInstallPath.TextAlign = ContentAlignment.TopCenter;
            SelectInstallPath.Click += SelectInstallPath_Click;
            // 
            // MainView
            // 
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(341, 173);
            Controls.Add(SelectInstallPath);
            Controls.Add(InstallPath);
            Controls.Add(lblInstallPath);
            Controls.Add(btnClose);
            Controls.Add(btnOk);
            Controls.Add(cmbLanguages);
            Controls.Add(lblTitle);
            Controls.Add(pictureBoxIcon);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MainView";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "安装";
            FormClosed += MainView_FormClosed;
            KeyDown += MainView_KeyDown;
            ((System.ComponentModel.ISupportInitialize)pictureBoxIcon).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

    }
}
