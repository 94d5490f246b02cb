/*
 * Shows a modal prompt dialog and returns what the user typed. The dialog is built from a
 * read-only rich text prompt, a bordered text box and OK/Cancel buttons. Show fills in the texts,
 * opens the form with ShowDialog and then reads Input.Text. The form's AcceptButton and
 * CancelButton let Enter and Esc close it.
 */
using Winform.Base.Shared.Views.Base;

namespace Winform.Base.Shared.Controls;

public class InputBox : ViewBase
{
    private System.ComponentModel.IContainer components = null;

    public InputBox()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 输入提示框
    /// </summary>
    /// <param name="prompt">提示信息</param>
    /// <param name="title">标题</param>
    /// <param name="placeHolder">水印内容</param>
    /// <returns></returns>
    public static string Show(string prompt, string title = "Title", string placeHolder = "", string okText = "确定", string cancelText = "取消")
    {
        var form = new InputBox();
        form.Text = title;
        form.Prompt.BackColor = Color.White;
        form.Prompt.Text = prompt;
        form.Input.PlaceholderText = placeHolder;
        form.Ok.Text = okText;
        form.Cancel.Text = cancelText;
        form.Input.Focus();
        // Blocks until the dialog closes. The text is read afterwards whichever button closed it,
        // so closing with Cancel still returns whatever was typed.
        form.ShowDialog();
        return form.Input.Text;
    }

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


    private System.Windows.Forms.Button Ok;
    private System.Windows.Forms.Button Cancel;
    public System.Windows.Forms.RichTextBox Prompt;
    public TextBoxX Input;

    private void InitializeComponent()
    {
        Ok = new System.Windows.Forms.Button();
        Cancel = new System.Windows.Forms.Button();
        Prompt = new System.Windows.Forms.RichTextBox();
        Input = new TextBoxX();
        SuspendLayout();
        // 
        // Ok
        // 
        Ok.AutoEllipsis = true;
        Ok.BackColor = System.Drawing.Color.FromArgb(225, 225, 225);
        Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
        Ok.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(173, 173, 173);
        Ok.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightGray;
        Ok.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightGray;
        Ok.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        Ok.Font = new System.Drawing.Font("Microsoft YaHei UI", 10F);
        Ok.Location = new System.Drawing.Point(355, 17);
        Ok.Name = "Ok";
        Ok.Size = new System.Drawing.Size(79, 27);
        Ok.TabIndex = 0;
        Ok.Text = "确定";
        Ok.UseVisualStyleBackColor = false;
        // 
        // Cancel
        // 
        Cancel.AutoEllipsis = true;
        Cancel.BackColor = System.Drawing.Color.FromArgb(225, 225, 225);
        Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        Cancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(173, 173, 173);
        Cancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightGray;
        Cancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightGray;
        Cancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        Cancel.Font = new System.Drawing.Font("Microsoft YaHei UI", 10F);
        Cancel.Location = new System.Drawing.Point(355, 54);
        Cancel.Name = "Cancel";
        Cancel.Size = new System.Drawing.Size(79, 27);
        Cancel.TabIndex = 1;
        Cancel.Text = "取消";
        Cancel.UseVisualStyleBackColor = false;
        // 
        // Prompt
        // 
        Prompt.BackColor = System.Drawing.SystemColors.Control;
        Prompt.BorderStyle = System.Windows.Forms.BorderStyle.None;
        Prompt.Location = new System.Drawing.Point(7, 7);
        Prompt.Name = "Prompt";
        Prompt.ReadOnly = true;
        Prompt.Size = new System.Drawing.Size(333, 107);
        Prompt.TabIndex = 3;
        Prompt.Text = "Prompt...";
        // 
        // Input
        // 
        Input.BorderColor = System.Drawing.Color.FromArgb(122, 122, 122);
        Input.Location = new System.Drawing.Point(7, 120);
        Input.Name = "Input";
        Input.Size = new System.Drawing.Size(427, 23);
        Input.TabIndex = 4;
        // 
        // InputBox
        // 
        AcceptButton = Ok;
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = Cancel;
        ClientSize = new System.Drawing.Size(439, 151);
        Controls.Add(Input);
        Controls.Add(Prompt);
        Controls.Add(Cancel);
        Controls.Add(Ok);
        Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "InputBox";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "Title";
        ResumeLayout(false);
        PerformLayout();
    }
}
