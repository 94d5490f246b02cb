/*
 * Builds the help text from the localized strings whose names start with "Line" (any case). They
 * are ordered by the number after that prefix and joined with CRLF.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Microsoft.Extensions.Localization;
using ObdaNo.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.Help;
public partial class QuickHelpViewModel : ViewModelBase
{
    [ObservableProperty]
    private string helpMsg;
    public QuickHelpViewModel(
        )
    {
    }
    public override Task Loaded(object sender, RoutedEventArgs e)
    {
        var localizedStrings = L.Text.GetAllStrings()
                                    .Where(l => l.Name.StartsWith("Line", StringComparison.OrdinalIgnoreCase))
                                    .OrderBy(l => l.Name.Replace("Line", "", StringComparison.OrdinalIgnoreCase).ToInt())
                                    .ToList();
        HelpMsg = string.Join("\r\n", localizedStrings.Select(l => l.Value));
        return base.Loaded(sender, e);
    }
}
