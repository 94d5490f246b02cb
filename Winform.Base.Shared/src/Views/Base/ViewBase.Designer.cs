namespace Winform.Base.Shared.Views.Base;

partial class ViewBase
{
    /// <summary>
    ///  Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    public System.Windows.Forms.ToolTip ToolTip;

    /// <summary>
    ///  Clean up any resources being used.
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
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        ToolTip = new ToolTip(components);
        SuspendLayout();
        // 
        // ToolTip
        // 
        ToolTip.AutoPopDelay = 15000;
        ToolTip.InitialDelay = 100;
        ToolTip.ReshowDelay = 100;
        // 
        // ViewBase
        // 
        AutoScaleDimensions = new SizeF(7F, 17F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(800, 450);
        Name = "ViewBase";
        Text = "ViewBase";
        ResumeLayout(false);
    }

    #endregion
}
