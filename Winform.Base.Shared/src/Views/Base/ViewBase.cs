/*
 * A base form that hands its load, closing and closed events to an optional view model taken from
 * DataContext, and detaches from that view model once closed. The constructor wires the three
 * handlers. The closed handler awaits the view model and then calls DisposeX, which unhooks the
 * handlers and clears both links, guarded by a flag. Window messages pass through a rewrite and
 * the overridable WinMsgHandle hook, and layout direction follows the UI culture at load.
 */
using System.ComponentModel;
using System.Globalization;
using Winform.Base.Shared.Helpers;
using Winform.Base.Shared.Views.Base;
using Winform.Base.Shared.ViewModels.Base;
using Application = System.Windows.Forms.Application;

namespace Winform.Base.Shared.Views.Base;

public partial class ViewBase : Form
{
    /// <summary>
    /// Set once DisposeX has run, so that later calls return early.
    /// </summary>
    private bool _isDisposeX;

    public ViewBase()
    {
        InitializeComponent();
        this.BackColor = Color.White;
        var newIcon = AppContext.BaseDirectory + $"/Resources/app.ico";
        if (File.Exists(newIcon))
            this.Icon = new Icon(newIcon);
        this.Load += LoadedEventHandle;
        this.Closing += ClosingEventHandle;
        this.Closed += ClosedEventHandle;
    }

    public ViewModelBase? ViewModel => this.DataContext as ViewModelBase;

    public T? AS<T>() where T : ViewBase
    {
        return this as T;
    }

    /// <summary>
    /// When the owner needs marshalling, the dialog is shown through owner.Invoke on the owner's
    /// thread.
    /// </summary>
    public DialogResult ShowDialogX(Form? owner)
    {
        if (owner == null)
            return this.ShowDialog(owner);

        if (owner.InvokeRequired)
            return (DialogResult)owner.Invoke(() =>
            {
                return this.ShowDialog(owner);
            });

        return this.ShowDialog(owner);
    }

    public virtual async void LoadedEventHandle(object? sender, EventArgs e)
    {
        SetFlowDirection();
        if (ViewModel != null) await ViewModel.Loaded(sender, e);
    }

    public virtual async void ClosingEventHandle(object? sender, CancelEventArgs e)
    {
        if (ViewModel != null)
            await ViewModel.Closing(sender, e);
    }

    public virtual async void ClosedEventHandle(object? sender, EventArgs e)
    {
        if (ViewModel != null)
            await ViewModel.Closed(sender, e);
        // This runs after the view model's Closed completes, because that call still needs the
        // attached view model.
        DisposeX();
    }

    public virtual void DisposeX()
    {
        if (_isDisposeX)
            return;

        this.Load -= LoadedEventHandle;
        this.Closing -= ClosingEventHandle;
        this.Closed -= ClosedEventHandle;

        if (ViewModel != null)
            ViewModel.WeakReferenceView = null;

        this.DataContext = null;
        _isDisposeX = true;
    }

    /// <summary>
    /// The caller is not blocked; the form is disposed after delay milliseconds, and any exception
    /// is swallowed.
    /// </summary>
    public async void DelayDispose(int delay = 10000)
    {
        try
        {
            await Task.Delay(delay);
            this?.Dispose();
        }
        catch (Exception)
        {
        }
    }

    protected override void WndProc(ref Message m)
    {
        try
        {
            // Message 513 becomes message 161 with WParam 2 and LParam zero, so both WinMsgHandle
            // and the base class see the rewritten message.
            if (m.Msg == 513)
            {
                m.Msg = 161;
                m.LParam = IntPtr.Zero;
                m.WParam = (IntPtr)2;
            }

            WinMsgHandle(ref m);
            base.WndProc(ref m);
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message);
        }
    }

    public virtual void WinMsgHandle(ref Message m)
    {
        if (ViewModel != null) ViewModel.WinMsgHandle(ref m);
    }


    private Point mPoint;

    public void MoveWindow_MouseDown(object? sender, MouseEventArgs e)
    {
        // This is the press offset. Pressing at (10,5) and moving to (14,8) shifts the form by
        // (4,3).
        mPoint = new Point(e.X, e.Y);
    }

    public void MoveWindow_MouseMove(object? sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
            this.Location = new Point(this.Location.X + e.X - mPoint.X, this.Location.Y + e.Y - mPoint.Y);
    }

    public void SetFlowDirection()
    {
        var dir = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft
            ? RightToLeft.Yes
            : RightToLeft.No;
        if (this.RightToLeft == dir)
            return;

        this.RightToLeft = dir;
        this.RightToLeftLayout = dir == RightToLeft.Yes;
        // TabControls found by GetAllControls get the same direction and mirroring as the form.
        foreach (var c in this.GetAllControls())
            if (c.Value is TabControl a)
            {
                a.RightToLeft = dir;
                a.RightToLeftLayout = dir == RightToLeft.Yes;
            }
    }
}
