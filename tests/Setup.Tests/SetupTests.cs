using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infrastructure.Shared.Configs;

namespace Setup.Tests;

/// <summary>
/// The setup windows as the program builds them (under Mono + Xvfb): the language switch of the
/// main window and the branding dialog's save/load of Setup\Pack\SetupConfig.json.
/// </summary>
public class SetupTests
{
    private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

    /// <summary>Closes the "保存成功"/error boxes the dialog shows, from inside their modal loop.</summary>
    private static System.Windows.Forms.Timer CloseMessageBoxes()
    {
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (_, _) =>
        {
            foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Text is "Information" or "Error").ToList())
                box.Close();
        };
        timer.Start();
        return timer;
    }

    [Fact]
    public void Language_switch_changes_the_main_window_texts()
    {
        using var view = new MainView();
        view.Show();
        var languages = Find<ComboBox>(view, "cmbLanguages");
        Assert.Contains(new CultureInfo("en-US").NativeName, languages.Items.Cast<string>());

        languages.SelectedItem = new CultureInfo("en-US").NativeName;
        Assert.Equal("OK", Find<Button>(view, "btnOk").Text);
        Assert.Equal("Install path", Find<Label>(view, "lblInstallPath").Text);

        languages.SelectedItem = new CultureInfo("zh-CN").NativeName;
        Assert.Equal("确定", Find<Button>(view, "btnOk").Text);
        Assert.Equal("安装", view.Text);
    }

    [Fact]
    public void Branding_dialog_saves_the_config_and_loads_it_again()
    {
        var json = Path.Combine(AppContext.BaseDirectory, "Setup", "Pack", "SetupConfig.json");
        using var timer = CloseMessageBoxes();
        using (var view = new ObdanoSetupConfigView { Role = "PASSWORD_PLACEHOLDER_1" })
        {
            view.Show();
            Find<TextBox>(view, "CuxSoftWareName").Text = "  Hotel Keys  ";
            Find<Button>(view, "SaveCuxSoftWareName").PerformClick();
            Find<RadioButton>(view, "OldRegisterMode").Checked = true;
            Find<Button>(view, "SaveNewReaderRegisterMode").PerformClick();
        }

        Assert.Equal("Hotel Keys", SetupConfig.Load(json).CuxSoftWareName);
        using var again = new ObdanoSetupConfigView { Role = "PASSWORD_PLACEHOLDER_1" };
        again.Show();
        Assert.Equal("Hotel Keys", Find<TextBox>(again, "CuxSoftWareName").Text);
        Assert.True(Find<RadioButton>(again, "OldRegisterMode").Checked);
    }

    [Fact]
    public void Empty_client_name_is_refused_and_the_saved_name_comes_back()
    {
        using var timer = CloseMessageBoxes();
        using var view = new ObdanoSetupConfigView { Role = "PASSWORD_PLACEHOLDER_1" };
        view.Show();
        var saved = view.SetupConfig.CuxSoftWareName;
        Find<TextBox>(view, "CuxSoftWareName").Text = "   ";
        Find<Button>(view, "SaveCuxSoftWareName").PerformClick();

        Assert.Equal(saved ?? string.Empty, Find<TextBox>(view, "CuxSoftWareName").Text);
        Assert.Equal(saved, SetupConfig.Load(view.SetupConfigJson).CuxSoftWareName);
    }
}
