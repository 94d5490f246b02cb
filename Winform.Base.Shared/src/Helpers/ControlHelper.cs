namespace Winform.Base.Shared.Helpers;

/// <summary>
/// 控件辅助类
/// </summary>
public static class ControlHelper
{
    /// <summary>
    /// 获取控件下的所有子控件（递归），以控件名为键；同名时保留先找到的，无名控件不收录
    /// </summary>
    public static Dictionary<string, Control> GetAllControls(this Control control)
    {
        var controls = new Dictionary<string, Control>();
        AddControls(control, controls);
        return controls;
    }

    private static void AddControls(Control parent, Dictionary<string, Control> controls)
    {
        foreach (Control c in parent.Controls)
        {
            if (!string.IsNullOrEmpty(c.Name) && !controls.ContainsKey(c.Name))
                controls[c.Name] = c;
            AddControls(c, controls);
        }
    }
}
