/*
 * Pages server-side query results. This WPF user control posts the bound query model, with the
 * current page number and size, as JSON to Url, then hands each returned page to the bound
 * Command. A new QueryModel or PageSize resets to page 1 and reloads, and the paging commands move
 * PageNumber before reloading. After each successful load, the row count sets TotalPage and the
 * four button flags that the constructor's bindings read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using Domain.Model;
using System.Net.Http;
using WinWpf.Shared.Extensions;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace WinWpf.Shared.Controls;

[ObservableObject]
public partial class Pager : UserControl
{
    public Pager()
    {
        Foreground = Brushes.Black;
        // Paging buttons and "page/pages (rows)"; bound to the pager itself, since its DataContext
        // stays the screen's view model.
        var panel = new StackPanel { Orientation = Orientation.Horizontal };
        // Each tuple pairs a caption with its generated command and the name of the flag that
        // enables it. The flags start false, so the buttons stay disabled until the first
        // successful load.
        foreach (var (text, command, isEnabled) in new (string, ICommand, string)[]
                 {
                     ("|<", FirstPageCommand, nameof(FirstPageIsEnabled)), ("<", PreviousPageCommand, nameof(PreviousPageIsEnabled)),
                     (">", NextPageCommand, nameof(NextPageIsEnabled)), (">|", LastPageCommand, nameof(LastPageIsEnabled))
                 })
        {
            var button = new Button { Content = text, Command = command, MinWidth = 30 };
            button.SetBinding(IsEnabledProperty, new Binding(isEnabled) { Source = this });
            panel.Children.Add(button);
        }
        var info = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
        // Shows, for example, "2/3 (45)" followed by any error text; a null Errors value formats
        // as empty.
        var infoBinding = new MultiBinding { StringFormat = "{0}/{1} ({2}) {3}" };
        foreach (var path in new[] { nameof(PageNumber), nameof(TotalPage), nameof(TotalNumber), nameof(Errors) })
            infoBinding.Bindings.Add(new Binding(path) { Source = this });
        info.SetBinding(TextBlock.TextProperty, infoBinding);
        panel.Children.Add(info);
        Content = panel;
    }

    /// <summary>
    /// The class attribute generates property-change notification, since a UserControl cannot also
    /// derive from ObservableObject.
    /// </summary>
    [ObservableProperty] private Visibility _showLoading = Visibility.Hidden;

    [ObservableProperty] private int _pageNumber = 1;

    [ObservableProperty] private int _pageSize = 20;

    [ObservableProperty] private List<int> _pageSizeList = [20, 50, 100, 200, 500, 1000];

    [ObservableProperty] private int _totalNumber;

    [ObservableProperty] private int _totalPage;

    /// <summary>
    /// While a load is still running, more clicks are ignored, so the page number changes only once
    /// per load.
    /// </summary>
    [RelayCommand(AllowConcurrentExecutions = false)]
    public async Task FirstPage()
    {
        PageNumber = 1;
        await LoadData();
    }

    [ObservableProperty] private bool _firstPageIsEnabled;

    [RelayCommand(AllowConcurrentExecutions = false)]
    public async Task PreviousPage()
    {
        PageNumber--;
        await LoadData();
    }

    [ObservableProperty] private bool _previousPageIsEnabled;

    [RelayCommand(AllowConcurrentExecutions = false)]
    public async Task NextPage()
    {
        PageNumber++;
        await LoadData();
    }

    [ObservableProperty] private bool _nextPageIsEnabled;

    [RelayCommand(AllowConcurrentExecutions = false)]
    public async Task LastPage()
    {
        // With no rows, TotalPage is 0, so this asks for page 0; the last-page button is disabled
        // in that case.
        PageNumber = TotalPage;
        await LoadData();
    }

    [ObservableProperty] private bool _lastPageIsEnabled;

    [RelayCommand]
    public async Task Refresh()
    {
        await LoadData();
    }

    [ObservableProperty] private bool _refreshIsEnabled = true;

    [ObservableProperty] private string? _errors;

    /// <summary>
    /// Posts QueryDto(QueryModel, PageNumber/PageSize) to Url and hands the PagerDto page to
    /// Command; the page type is the one Command takes (RelayCommand&lt;PagerDto&lt;T&gt;&gt;).
    /// </summary>
    public virtual async Task LoadData()
    {
        // Without a query, address or target command nothing is sent, so a QueryModel set before
        // Command or Url loads nothing until another trigger.
        if (QueryModel == null || string.IsNullOrEmpty(Url) || Command == null) return;
        // The response type comes from the command's runtime type argument, so it matches what
        // Command.Execute receives below.
        var pagerDtoType = Command.GetType().GetGenericArguments()[0];
        var queryDto = Activator.CreateInstance(typeof(QueryDto<>).MakeGenericType(QueryModel.GetType()), QueryModel,
            new PaginationModel { PageNumber = PageNumber, PageSize = PageSize })!;
        ShowLoading = Visibility.Visible;
        // PostJsonAsync is generic in request and response types that are known only at run time
        // here. The code looks up the overload with two type parameters and this parameter list,
        // closes it over both types, invokes it statically, and awaits the returned Task through
        // dynamic to read its result.
        dynamic result = await (dynamic)typeof(HttpClientExtension).GetMethod(nameof(HttpClientExtension.PostJsonAsync), 2,
                [typeof(HttpClient), typeof(string), Type.MakeGenericMethodParameter(0), typeof(System.Text.Json.JsonSerializerOptions), typeof(CancellationToken)])!
            .MakeGenericMethod(queryDto.GetType(), pagerDtoType)
            .Invoke(null, [Ioc.Default.GetRequiredService<HttpClient>(), Url, queryDto, null, CancellationToken.None])!;
        ShowLoading = Visibility.Hidden;
        // On failure, the totals and button flags keep their previous values and Command is not
        // run.
        if (!result.Succeeded)
        {
            Errors = result.Errors;
            return;
        }
        Errors = null;
        TotalNumber = result.Data.Rows;
        // Ceiling division: 45 rows at 20 per page give (45 + 19) / 20 = 3 pages, and 0 rows give
        // 0 pages, which leaves all four buttons disabled on page 1.
        TotalPage = (TotalNumber + PageSize - 1) / PageSize;
        FirstPageIsEnabled = PreviousPageIsEnabled = PageNumber > 1;
        NextPageIsEnabled = LastPageIsEnabled = PageNumber < TotalPage;
        Command.Execute(result.Data);
    }

    /// <summary>
    /// A new page size starts over at page 1 before reloading, so the requested page stays within
    /// the new page count.
    /// </summary>
    async partial void OnPageSizeChanged(int oldValue, int newValue)
    {
        PageNumber = 1;
        await LoadData();
    }


    /// <summary>
    /// A plain property, so it can be set in XAML but not bound, and changing it triggers no
    /// reload.
    /// </summary>
    public string Url { get; set; }

    /// <summary>
    /// 查询条件; each new value starts the query over at page 1.
    /// </summary>
    public object QueryModel
    {
        get => GetValue(QueryModelProperty);
        set => SetValue(QueryModelProperty, value);
    }

    public static readonly DependencyProperty QueryModelProperty =
        DependencyProperty.Register(
            "QueryModel",
            typeof(object),
            typeof(Pager),
            new FrameworkPropertyMetadata(propertyChangedCallback: async (d, _) =>
            {
                // Runs for every new QueryModel value, including one delivered by a binding when
                // the control loads.
                var pager = (Pager)d;
                pager.PageNumber = 1;
                await pager.LoadData();
            }));

    /// <summary>
    /// Gets or sets the command.
    /// This is a DependencyProperty.
    /// </summary>
    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    /// <summary>
    /// There is no change callback, so replacing Command does not reload.
    /// </summary>
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(
            "Command",
            typeof(ICommand),
            typeof(Pager),
            new FrameworkPropertyMetadata(propertyChangedCallback: null));
}
