/*
 * Edits the per-culture JSON string tables under Resources, showing a source and a target culture
 * side by side. Loading checks a permission, fills the culture lists and picks the user's
 * configured culture as source; a source change rebuilds the target list, and a target change
 * reloads the merged table through LoadLang, optionally narrowed to keys found in the compiled
 * markup of ViewType. Cell edits, the edit dialog and Excel import write the JSON files back and
 * record the culture in _updatedList. Previewing a culture or closing reloads the localizer for
 * recorded cultures not yet reloaded, and LangValue filters the shown rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Resources;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.Others;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.ReportViewer;
using ObdaNo.Shared.ViewModels.SysManagement.LanEditors;
using ObdaNo.Shared.Views.ReportViewer;
using ObdaNo.Shared.Views.SysManagement;
using ObdaNo.Shared.Views.SysManagement.LangEditors;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using Microsoft.Extensions.DependencyInjection;
using MiniExcelLibs;
using MiniExcelLibs.Attributes;
using MiniExcelLibs.OpenXml;
using My.Extensions.Localization.Json;
using Serilog;
using Win.Shared.Lang;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Helpers;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;
using WinWpfReportViewerView = ObdaNo.Shared.Views.ReportViewer.WpfReportViewerView;

namespace ObdaNo.Shared.ViewModels.SysManagement;

public partial class LangEditorViewModel : UserControlViewModelBase
{
    private readonly UserConfigService _userConfigService;
    private readonly SysPowerServices _sysPowerServices;
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Culture name to whether the localizer has been reloaded since the last write; null until the
    /// first write, false means a reload is still pending.
    /// </summary>
    private Dictionary<string, bool>? _updatedList;

    public LangEditorViewModel(UserConfigService userConfigService, SysPowerServices sysPowerServices,
        HttpClient httpClient)
    {
        _userConfigService = userConfigService;
        _sysPowerServices = sysPowerServices;
        _httpClient = httpClient;
        SourceLanguages = [];
        TargetLanguages = [];
        LangItemsSource = [];
        LangItems = [];
        // Comments are skipped and trailing commas allowed so hand-edited language files still
        // parse in LoadLang.
        _jsonDocumentOptions = new JsonDocumentOptions
        {
            CommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };
        // Hidden until the first FilterLangItems call decides whether there are rows.
        EmptyDataTemplateVisibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Compiled view whose markup narrows the key list; when null, GetViewBamlText returns null and
    /// LoadLang shows every key.
    /// </summary>
    public Type ViewType { get; set; }

    public override async Task Loaded(object sender, EventArgs e)
    {
        // Without the permission the page is replaced and nothing is loaded, so the culture lists
        // stay empty.
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }

        UserConfig = await _userConfigService.GetConfigAsync();

        // Setting SelectedSourceLanguage below triggers OnSelectedSourceLanguageChanged, which
        // fills the targets and loads the table.
        SourceLanguages.ClearAll().AddRange(LanguageHelper.GetCultures().ToArray());

        SelectedSourceLanguage = SourceLanguages.FirstOrDefault(s => s.Name == UserConfig.LanguageCode)
                                 ?? SourceLanguages.FirstOrDefault();
    }

    public UserConfig UserConfig { get; set; }

    /// <summary>
    /// Always resets the flag to false, so a culture already reloaded once is reloaded again after
    /// a new write.
    /// </summary>
    public void AddUpdateItem(string cultureName)
    {
        _updatedList ??= [];

        _updatedList[cultureName] = false;
    }

    public override async Task Closed(object sender, EventArgs e)
    {
        // Only pending cultures are reloaded here; those already reloaded by ChangeLanguage have
        // true and are skipped, and nothing happens unless the localizer is a JsonStringLocalizer.
        if (_updatedList is { Count: > 0 })
        {
            if (L.Text is JsonStringLocalizer localizer)
            {
                foreach (var item in _updatedList)
                {
                    if (!item.Value)
                    {
                        localizer.ReloadResource(item.Key);
                    }
                }
            }
        }

        await base.Closed(sender, e);
    }
    #region SourceLanguages

    [ObservableProperty]
    public partial ObservableCollection<LanguageModel> SourceLanguages { get; set; }

    /// <summary>
    /// 当前来源语言
    /// </summary>
    [ObservableProperty]
    public partial LanguageModel? SelectedSourceLanguage { get; set; }

    /// <summary>
    /// The target list is every culture except the new source, so source and target can never be
    /// the same entry.
    /// </summary>
    partial void OnSelectedSourceLanguageChanged(LanguageModel? oldValue, LanguageModel? newValue)
    {
        if (newValue is null)
        {
            return;
        }

        var oldTarget = SelectedTargetLanguage?.Name;
        TargetLanguages.ClearAll().AddRange(SourceLanguages.Where(s => s.Name != newValue.Name).ToArray());

        // The old target became the source, so the first remaining culture is taken instead.
        if (newValue.Name == oldTarget)
        {
            SelectedTargetLanguage = TargetLanguages.FirstOrDefault();
        }
        else
        {
            var previousTarget = SelectedTargetLanguage;
            SelectedTargetLanguage = TargetLanguages.FirstOrDefault(t => t.Name == oldTarget)
                                     ?? TargetLanguages.FirstOrDefault();
            // The generated setter raises no change for the same instance, so keeping the target
            // (e.g. source en to fr with target de) would not reload the table; the handler is
            // called by hand to load against the new source.
            if (ReferenceEquals(previousTarget, SelectedTargetLanguage))
            {
                OnSelectedTargetLanguageChanged(previousTarget, SelectedTargetLanguage);
            }
        }

        PreviewSourceLanguageToolTip = $"{L.Text["预览"]} {newValue.NativeName}";
    }

    [ObservableProperty]
    public partial string? PreviewSourceLanguageToolTip { get; set; }

    [RelayCommand]
    public void PreviewSourceLanguage()
    {
        ChangeLanguage(SelectedSourceLanguage);
    }

    /// <summary>
    /// Reloads a pending culture first so the switched UI shows freshly saved strings, then sends
    /// it as Accept-Language on later HTTP requests, switches the UI culture, updates flow
    /// direction and saves it as the user's language.
    /// </summary>
    public void ChangeLanguage(LanguageModel? languageModel)
    {
        if (languageModel is null)
        {
            return;
        }

        // Only false, meaning written but not yet reloaded, triggers a reload; it is marked true
        // so Closed does not reload it again.
        if (_updatedList?.TryGetValue(languageModel.Name, out var t) == true && t == false)
        {
            if (L.Text is JsonStringLocalizer localizer)
            {
                _updatedList[languageModel.Name] = true;
                localizer.ReloadResource(languageModel.Name);
            }
        }

        _httpClient.RemoveAddHeader("Accept-Language", languageModel.Name);

        TExtension.ChangeLanguage(languageModel.Name);
        // Read after the culture switch so right-to-left cultures flip the view.
        View.FlowDirection = FlowDirectionHelper.GetFlowDirection();

        UserConfig.LanguageCode = languageModel.Name;
        _userConfigService.SaveConfig(UserConfig);
    }

    #endregion

    #region TargetLanguages

    [ObservableProperty]
    public partial ObservableCollection<LanguageModel> TargetLanguages { get; set; }

    [ObservableProperty]
    public partial LanguageModel? SelectedTargetLanguage { get; set; }

    /// <summary>
    /// An async void handler cannot pass exceptions to the caller, so failures from LoadLang are
    /// logged and shown here.
    /// </summary>
    async partial void OnSelectedTargetLanguageChanged(LanguageModel? oldValue, LanguageModel? newValue)
    {
        try
        {
            if (newValue is null)
            {
                return;
            }

            await LoadLang();
            PreviewTargetLanguageToolTip = $"{L.Text["预览"]} {newValue.NativeName}";
        }
        catch (Exception exception)
        {
            Log.Error(exception.ToString());
            await View.ShowInfo(exception.Message);
        }
    }

    [ObservableProperty]
    public partial string? PreviewTargetLanguageToolTip { get; set; }

    [ObservableProperty]
    public partial string? LangValue { get; set; }

    /// <summary>
    /// Every keystroke in the search text refilters the already loaded rows without rereading the
    /// files.
    /// </summary>
    partial void OnLangValueChanged(string? oldValue, string? newValue)
    {
        FilterLangItems();
    }

    [RelayCommand]
    public void PreviewTargetLanguage()
    {
        ChangeLanguage(SelectedTargetLanguage);
    }

    #endregion

    #region LangItems

    /// <summary>
    /// Full merged list from LoadLang; LangItems is the filtered subset bound to the grid.
    /// </summary>
    public List<LangItem> LangItemsSource { get; set; }

    [ObservableProperty]
    public partial ObservableCollection<LangItem> LangItems { get; set; }

    private readonly JsonDocumentOptions _jsonDocumentOptions;

    /// <summary>
    /// Rows missing either value are dropped even with an empty search, so keys present in only one
    /// file never show. An empty search matches everything because Contains("") is true; "save"
    /// matches "Save file" case-insensitively in either column.
    /// </summary>
    private void FilterLangItems()
    {
        var filteredItems = LangItemsSource.Where(l =>
            l != null &&
            l.LanValue1 != null && l.LanValue2 != null &&
            (l.LanValue1.Contains(LangValue ?? "", StringComparison.OrdinalIgnoreCase) ||
             l.LanValue2.Contains(LangValue ?? "", StringComparison.OrdinalIgnoreCase))).ToArray();

        LangItems.ClearAll().AddRange(filteredItems);
        EmptyDataTemplateVisibility = LangItems.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    [ObservableProperty]
    public partial LangItem? SelectedRow { get; set; }

    partial void OnSelectedRowChanged(LangItem? oldValue, LangItem? newValue)
    {
        // Snapshot taken on selection so the cell-edit handler can detect real changes and restore
        // rejected edits.
        SelectedRowCopy = SelectedRow?.ShallowCopy();
    }

    public LangItem? SelectedRowCopy { get; set; }

    [ObservableProperty]
    public partial Visibility EmptyDataTemplateVisibility { get; set; }

    #endregion

    /// <summary>
    /// Errors go to the parent view unless showError is false; the result is only whether the
    /// request succeeded.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var res = await _sysPowerServices.GetPower(73);
        if (res.Succeeded)
        {
            return true;
        }

        if (showError)
        {
            await View.ParentView.ShowError(res.Errors);
        }

        return false;
    }

    [RelayCommand]
    public async Task LoadLang()
    {
        // The loading indicator is disposed at method exit, including the early validation
        // returns.
        using var _ = View.ShowLoading();
        if (SelectedSourceLanguage is null)
        {
            await View.ShowError(L.Text["请选择来源语言"]);
            return;
        }

        if (SelectedTargetLanguage is null)
        {
            await View.ShowError(L.Text["请选择目标语言"]);
            return;
        }

        if (SelectedSourceLanguage.Name == SelectedTargetLanguage.Name)
        {
            await View.ShowError(L.Text["来源语言不能和目标语言相同"]);
            return;
        }

        var sourceLanguageText = FileHelper.ReadAllText($"{AppContext.BaseDirectory}Resources\\Lang.{SelectedSourceLanguage.Name}.json");
        using var sourceJsonDocument = JsonDocument.Parse(sourceLanguageText, _jsonDocumentOptions);
        // Entries with blank values are left out, so a key with an empty string counts as missing
        // in that culture.
        var sourceLanguages = sourceJsonDocument.RootElement.EnumerateObject()
            .Where(json => json.Value.ToString().IsNotNullOrWhiteSpace())
            .ToArray();

        var targetLanguageText = FileHelper.ReadAllText($"{AppContext.BaseDirectory}Resources\\Lang.{SelectedTargetLanguage.Name}.json");
        using var targetJsonDocument = JsonDocument.Parse(targetLanguageText, _jsonDocumentOptions);
        var targetLanguages = targetJsonDocument.RootElement.EnumerateObject()
            .Where(json => json.Value.ToString().IsNotNullOrWhiteSpace())
            .ToArray();

        // Keys from both files feed the markup filter; the set it returns decides which keys
        // appear at all.
        var viewLanguageKeys = GetViewLanguageKeys(sourceLanguages.Select(json => json.Name)
            .Concat(targetLanguages.Select(json => json.Name)));
        var commonLanguages = sourceLanguages
            .Where(json => viewLanguageKeys.Contains(json.Name))
            .Select(json => new LangItem { LanKey = json.Name, LanValue1 = json.Value.ToString() })
            .ToArray();

        // Keyed by name for lookup; a key repeated in the target file would make ToDictionary
        // throw.
        var targetLanguagesDict = targetLanguages
            .Where(json => viewLanguageKeys.Contains(json.Name))
            .ToDictionary(json => json.Name, json => json.Value.ToString());

        LangItemsSource.ClearAll();

        foreach (var language in commonLanguages)
        {
            // Matched target values are removed so the next loop adds only target-only keys.
            // Example: source {A,B}, target {B,C} gives rows A (source only), B (both) and C
            // (target only).
            if (targetLanguagesDict.TryGetValue(language.LanKey ?? "", out var targetLanguageValue))
            {
                language.LanValue2 = targetLanguageValue;
                targetLanguagesDict.Remove(language.LanKey ?? "");
            }

            LangItemsSource.Add(language);
        }

        foreach (var targetLanguage in targetLanguagesDict)
        {
            // These rows have no LanValue1 and are therefore hidden by FilterLangItems.
            LangItemsSource.Add(new LangItem { LanKey = targetLanguage.Key, LanValue2 = targetLanguage.Value });
        }

        FilterLangItems();
    }

    /// <summary>
    /// Returns all given keys when there are none or no markup text is found; otherwise only keys
    /// occurring as whole words in the markup, which may be an empty set and leave the table empty.
    /// </summary>
    private HashSet<string> GetViewLanguageKeys(IEnumerable<string> enumerable)
    {
        var viewLanguageKeys = enumerable
            .Where(key => !string.IsNullOrWhiteSpace(key))
            .ToHashSet(StringComparer.Ordinal);
        if (viewLanguageKeys.Count == 0)
        {
            return viewLanguageKeys;
        }

        var bamlText = GetViewBamlText();
        if (string.IsNullOrWhiteSpace(bamlText))
        {
            return viewLanguageKeys;
        }

        var matchedKeys = new HashSet<string>(StringComparer.Ordinal);
        // Longest keys come first so the alternation prefers "Save As" over "Save"; keys are
        // escaped, and the lookarounds reject a letter, digit or underscore on either side, so
        // "Save" does not match inside "Saved".
        var pattern =
            $"(?<![\\p{{L}}\\p{{N}}_])(?:{string.Join("|", viewLanguageKeys.OrderByDescending(key => key.Length).Select(Regex.Escape))})(?![\\p{{L}}\\p{{N}}_])";
        foreach (Match match in Regex.Matches(bamlText, pattern, RegexOptions.CultureInvariant))
        {
            matchedKeys.Add(match.Value);
        }

        return matchedKeys;
    }

    /// <summary>
    /// Maps the view type to its compiled resource name, e.g. Acme.Views.Sys.MainView becomes
    /// views/sys/mainview.baml, finds it inside the assembly's .g.resources and returns its bytes
    /// decoded as UTF-8. Returns null on any missing piece or read failure.
    /// </summary>
    private string? GetViewBamlText()
    {
        var typeName = ViewType?.FullName;
        var assemblyName = ViewType?.Assembly.GetName().Name;
        if (typeName is null || assemblyName is null)
        {
            return null;
        }

        // Only the first ".Views." segment counts; types outside such a namespace get no markup
        // and keep the full key list.
        var viewsMarkerIndex = typeName.IndexOf(".Views.", StringComparison.OrdinalIgnoreCase);
        if (viewsMarkerIndex < 0)
        {
            return null;
        }

        var bamlResourceName =
            $"views/{typeName[(viewsMarkerIndex + ".Views.".Length)..].Replace('.', '/').ToLowerInvariant()}.baml";
        var assembly = ViewType!.Assembly;
        var resourceName = assembly.GetManifestResourceNames()
            .FirstOrDefault(name => name.Equals($"{assemblyName}.g.resources", StringComparison.OrdinalIgnoreCase));
        if (resourceName is null)
        {
            return null;
        }

        try
        {
            using var stream = assembly.GetManifestResourceStream(resourceName);
            if (stream is null)
            {
                return null;
            }

            using var reader = new ResourceReader(stream);
            foreach (DictionaryEntry entry in reader)
            {
                if (entry.Key is not string key ||
                    !bamlResourceName.Equals(key, StringComparison.OrdinalIgnoreCase) ||
                    entry.Value is not Stream valueStream)
                {
                    continue;
                }

                using var memoryStream = new MemoryStream();
                valueStream.CopyTo(memoryStream);
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }
        catch
        {
            return null;
        }

        return null;
    }

    [RelayCommand]
    public void Edit()
    {
        if (SelectedSourceLanguage is null || SelectedTargetLanguage is null || SelectedRow is null)
        {
            return;
        }

        var view = Ioc.Default.GetRequiredService<UpdateView>();
        var viewModel = view.ViewModel.AS<UpdateViewModel>();
        viewModel.SelectedSourceLanguage = SelectedSourceLanguage;
        viewModel.SelectedTargetLanguage = SelectedTargetLanguage;
        viewModel.SelectedRow = SelectedRow;

        if (view.ShowDialog(View.ParentView) == true)
        {
            AddUpdateItem(SelectedSourceLanguage.Name);
            AddUpdateItem(SelectedTargetLanguage.Name);
        }
    }

    /// <summary>
    /// Each get builds a new delegate. Blank values or missing selections roll the row back from
    /// SelectedRowCopy; otherwise only the edited column's file is rewritten when its trimmed value
    /// differs from the copy.
    /// </summary>
    public EventHandler<DataGridCellEditEndingEventArgs> LanEditor_OnCellEditEnding => async (_, e) =>
    {
        try
        {
            if (SelectedSourceLanguage is null || SelectedTargetLanguage is null ||
                SelectedRow is null || SelectedRow.LanValue1.IsNullOrWhiteSpace() ||
                SelectedRow.LanValue2.IsNullOrWhiteSpace())
            {
                if (SelectedRow is not null)
                {
                    SelectedRow.LanValue1 = SelectedRowCopy?.LanValue1;
                    SelectedRow.LanValue2 = SelectedRowCopy?.LanValue2;
                }

                return;
            }

            // The edited column is identified by SortMemberPath; any column other than LanValue1
            // is treated as the target column.
            if (e.Column.SortMemberPath == nameof(SelectedRow.LanValue1))
            {
                if (SelectedRow.LanValue1?.Trim() == SelectedRowCopy?.LanValue1?.Trim())
                {
                    return;
                }
            }
            else if (SelectedRow.LanValue2?.Trim() == SelectedRowCopy?.LanValue2?.Trim())
            {
                return;
            }

            using var loading = View.ShowLoading();
            if (e.Column.SortMemberPath == nameof(SelectedRow.LanValue1))
            {
                // Rereads the whole file, sets or adds the key and rewrites it, so other keys keep
                // their current file values.
                var filePath = $"{AppContext.BaseDirectory}Resources\\Lang.{SelectedSourceLanguage.Name}.json";
                var text = FileHelper.ReadAllText(filePath);
                var t = await JsonHelper.ToObjectAsync<Dictionary<string, string>>(text);
                if (t.ContainsKey(SelectedRow.LanKey))
                {
                    t[SelectedRow.LanKey] = SelectedRow.LanValue1;
                }
                else
                {
                    t.TryAdd(SelectedRow.LanKey, SelectedRow.LanValue1);
                }

                text = await JsonHelper.ToJsonAsync(t);
                FileHelper.WriteAllText(filePath, text);

                // The copy is advanced to the saved value so the next edit compares against what
                // is now on disk.
                if (SelectedRowCopy != null)
                {
                    SelectedRowCopy.LanValue1 = SelectedRow.LanValue1;
                }

                AddUpdateItem(SelectedSourceLanguage.Name);
            }
            else
            {
                var filePath = $"{AppContext.BaseDirectory}Resources\\Lang.{SelectedTargetLanguage.Name}.json";
                var text = FileHelper.ReadAllText(filePath);
                var t = await JsonHelper.ToObjectAsync<Dictionary<string, string>>(text);
                if (t.ContainsKey(SelectedRow.LanKey))
                {
                    t[SelectedRow.LanKey] = SelectedRow.LanValue2;
                }
                else
                {
                    t.TryAdd(SelectedRow.LanKey, SelectedRow.LanValue2);
                }

                text = await JsonHelper.ToJsonAsync(t);
                FileHelper.WriteAllText(filePath, text);

                if (SelectedRowCopy != null)
                {
                    SelectedRowCopy.LanValue2 = SelectedRow.LanValue2;
                }

                AddUpdateItem(SelectedTargetLanguage.Name);
            }
        }
        catch (Exception exception)
        {
            Log.Error(exception.ToString());
            await View.ShowError(exception.Message);
        }
    };

    [RelayCommand]
    public void Print()
    {
        // Builds the report from the grid's current rows and columns using the given layout file.
        var wpfReportViewerView = Ioc.Default.GetRequiredService<WinWpfReportViewerView>();
        wpfReportViewerView.ViewModel.AS<WpfReportViewerViewModel>()
                           .InitReportFromDataGrid("Reports\\LanEditors\\LanEditor.rdlc", View.AS<LangEditorView>().LanEditor);
        wpfReportViewerView.ShowDialog(View.ParentView);
    }

    [RelayCommand]
    public async Task Export()
    {
        await ExcelHelper.ExportExcelFromDataGrid(this, View.AS<LangEditorView>().LanEditor);
    }

    [RelayCommand]
    public async Task Import()
    {
        try
        {
            var dialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = "Excel(*.xlsx)|*.xlsx",
                Title = "Export Excel"
            };
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            var showDialog = await View.ShowConfirm(L.Text["是否确定要导入Excel?"]);
            if (showDialog != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            using var _ = View.ShowLoading();
            // Checked only after confirmation; any other extension ends silently.
            if (!dialog.FileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var cols = MiniExcel.GetColumns(dialog.FileName).ToList();
            if (cols.Count != 3)
            {
                await View.ShowError(L.Text["导入的Excel格式错误"]);
                return;
            }

            if (cols[0] != "Key")
            {
                await View.ShowError(L.Text["导入的Excel格式错误"]);
                return;
            }

            var selectedSourceLanguage = SourceLanguages.FirstOrDefault(s => s.NativeName == cols[1]);
            if (selectedSourceLanguage is null)
            {
                await View.ShowError(L.Text["导入的Excel格式错误"]);
                return;
            }

            var selectedTargetLanguage = SourceLanguages.FirstOrDefault(s => s.NativeName == cols[2]);
            if (selectedTargetLanguage is null)
            {
                await View.ShowError(L.Text["导入的Excel格式错误"]);
                return;
            }

            // Maps the three columns by position onto LangItem, whatever the header text of the
            // culture columns.
            var columns = new DynamicExcelColumn[]
            {
                new(nameof(LangItem.LanKey)) { Index = 0, Name = cols[0] },
                new(nameof(LangItem.LanValue1)) { Index = 1, Name = cols[1] },
                new(nameof(LangItem.LanValue2)) { Index = 2, Name = cols[2] }
            };
            var config = new OpenXmlConfiguration
            {
                DynamicColumns = columns
            };

            var sourceLanguageText = FileHelper.ReadAllText($"{AppContext.BaseDirectory}Resources\\Lang.{selectedSourceLanguage.Name}.json");
            var sourceLanguage = await JsonHelper.ToObjectAsync<Dictionary<string, string>>(sourceLanguageText);

            var targetLanguageText = FileHelper.ReadAllText($"{AppContext.BaseDirectory}Resources\\Lang.{selectedTargetLanguage.Name}.json");
            var targetLanguage = await JsonHelper.ToObjectAsync<Dictionary<string, string>>(targetLanguageText);

            var isUpdated = false;

            var count = 0;
            // Each value changed or added adds one to count, so a row can add 0, 1 or 2: a new key
            // absent from both files adds 2, a row whose source matches and target differs adds 1.
            foreach (var item in await MiniExcel.QueryAsync<LangItem>(dialog.FileName, excelType: ExcelType.UNKNOWN,
                         configuration: config))
            {
                if (item.LanKey.IsNullOrWhiteSpace())
                {
                    continue;
                }

                // Line breaks are normalised to \r\n and values trimmed before comparing; a blank
                // cell becomes an empty string and can overwrite a stored value.
                item.LanKey = item.LanKey.Replace("\n", "\r\n", StringComparison.OrdinalIgnoreCase);
                item.LanValue1 = (item.LanValue1?.Replace("\n", "\r\n", StringComparison.OrdinalIgnoreCase).Trim() ??
                                  "");
                item.LanValue2 = (item.LanValue2?.Replace("\n", "\r\n", StringComparison.OrdinalIgnoreCase).Trim() ??
                                  "");
                if (sourceLanguage.TryGetValue(item.LanKey, out var value))
                {
                    // The stored value is trimmed for comparison, so whitespace-only differences
                    // do not count as updates.
                    if (item.LanValue1 != value.Trim())
                    {
                        sourceLanguage[item.LanKey] = item.LanValue1;
                        isUpdated = true;
                        count++;
                    }
                }
                else
                {
                    sourceLanguage.TryAdd(item.LanKey, item.LanValue1);
                    isUpdated = true;
                    count++;
                }

                if (targetLanguage.TryGetValue(item.LanKey, out var targetLanguageValue))
                {
                    if (item.LanValue2 != targetLanguageValue.Trim())
                    {
                        targetLanguage[item.LanKey] = item.LanValue2;
                        isUpdated = true;
                        count++;
                    }
                }
                else
                {
                    targetLanguage.TryAdd(item.LanKey, item.LanValue2);
                    isUpdated = true;
                    count++;
                }
            }

            // Files are rewritten only when something changed; the success message with the count
            // shows even when it is zero.
            if (isUpdated)
            {
                sourceLanguageText = await JsonHelper.ToJsonAsync(sourceLanguage);
                FileHelper.WriteAllText($"{AppContext.BaseDirectory}Resources\\Lang.{selectedSourceLanguage.Name}.json",
                    sourceLanguageText);
                AddUpdateItem(selectedSourceLanguage.Name);

                targetLanguageText = await JsonHelper.ToJsonAsync(targetLanguage);
                FileHelper.WriteAllText($"{AppContext.BaseDirectory}Resources\\Lang.{selectedTargetLanguage.Name}.json",
                    targetLanguageText);
                AddUpdateItem(selectedTargetLanguage.Name);

                // Reloads with the current selection, which may differ from the cultures just
                // imported.
                await LoadLang();
            }

            await View.ShowInfo(L.Text["导入成功,总共更新{0}条记录", count]);
        }
        catch (Exception exception)
        {
            Log.Error(exception.ToString());
            await View.ShowError(exception.Message);
        }
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
