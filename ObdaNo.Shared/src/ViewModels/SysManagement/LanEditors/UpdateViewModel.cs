/*
 * Edits one translation row in a dialog. The row is snapshotted on load and then edited in place.
 * On OK, each value that differs from the snapshot is written into its language's JSON file under
 * Resources. If no file was written, closing puts the snapshot values back on the row. The dialog
 * result reports whether any file was written.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.Others;
using Furion.Localization;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.SysManagement.LanEditors;

public partial class UpdateViewModel : ObdaNo.Shared.ViewModels.Base.ViewModelBase
{
    [ObservableProperty] private LanguageModel _selectedSourceLanguage;
    [ObservableProperty] private LanguageModel _selectedTargetLanguage;
    [ObservableProperty] private LangItem _selectedRow;
    public LangItem SelectedRowCopy { get; set; }

    private bool _isUpdated;

    public override Task Loaded(object sender, RoutedEventArgs e)
    {
        // The shallow copy keeps the starting values, which serve both to detect which of the two
        // values changed and to undo edits on close.
        SelectedRowCopy = SelectedRow.ShallowCopy();
        return base.Loaded(sender, e);
    }

    public override Task Closed(object sender, EventArgs e)
    {
        // Only the two values are restored; other fields of the row are left as they are.
        if (!_isUpdated)
        {
            SelectedRow.LanValue1 = SelectedRowCopy.LanValue1;
            SelectedRow.LanValue2 = SelectedRowCopy.LanValue2;
        }

        return base.Closed(sender, e);
    }

    [RelayCommand]
    private async Task OkAsync()
    {
        // The key and both values must contain non-whitespace text; otherwise nothing is written.
        if (!CanOk())
        {
            await View.ShowError(L.Text["语言值不能为空"], "Error");
            return;
        }

        using var _ = this.ShowLoading("Loading");

        // Plain string comparison with the snapshot, so retyping the same text causes no write.
        // The whole file is read, parsed into a dictionary, updated and rewritten.
        if (SelectedRow.LanValue1 != SelectedRowCopy.LanValue1)
        {
            var sourceString = FileHelper.ReadAllText($"{AppContext.BaseDirectory}Resources\\Lang.{SelectedSourceLanguage.Name}.json");
            var sourceDoc = await JsonHelper.ToObjectAsync<Dictionary<string, string>>(sourceString);
            // An existing key is overwritten and a missing one is added, so the file holds the key
            // either way.
            if (sourceDoc.ContainsKey(SelectedRow.LanKey))
            {
                sourceDoc[SelectedRow.LanKey] = SelectedRow.LanValue1;
            }
            else
            {
                sourceDoc.TryAdd(SelectedRow.LanKey, SelectedRow.LanValue1);
            }

            sourceString = await JsonHelper.ToJsonAsync(sourceDoc);
            FileHelper.WriteAllText($"{AppContext.BaseDirectory}Resources\\Lang.{SelectedSourceLanguage.Name}.json", sourceString);

            _isUpdated = true;
        }

        // Same steps for the target language file; each file is written only when its own value
        // changed.
        if (SelectedRow.LanValue2 != SelectedRowCopy.LanValue2)
        {
            var targetString = FileHelper.ReadAllText($"{AppContext.BaseDirectory}Resources\\Lang.{SelectedTargetLanguage.Name}.json");
            var targetDoc = await JsonHelper.ToObjectAsync<Dictionary<string, string>>(targetString);

            if (targetDoc.ContainsKey(SelectedRow.LanKey))
            {
                targetDoc[SelectedRow.LanKey] = SelectedRow.LanValue2;
            }
            else
            {
                targetDoc.TryAdd(SelectedRow.LanKey, SelectedRow.LanValue2);
            }

            targetString = await JsonHelper.ToJsonAsync(targetDoc);
            FileHelper.WriteAllText($"{AppContext.BaseDirectory}Resources\\Lang.{SelectedTargetLanguage.Name}.json", targetString);

            _isUpdated = true;
        }

        ((Window)View).DialogResult = _isUpdated;
    }

    private bool CanOk()
    {
        return SelectedRow.LanKey.IsNotNullOrWhiteSpace()
               && SelectedRow.LanValue1.IsNotNullOrWhiteSpace()
               && SelectedRow.LanValue2.IsNotNullOrWhiteSpace();
    }
}
