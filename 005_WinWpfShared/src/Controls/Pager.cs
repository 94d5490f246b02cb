using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WinWpf.Shared.Controls;

[ObservableObject]
public partial class Pager : UserControl
{
    public Pager()
    {
        Foreground = Brushes.Black;
    }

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
    /// Derived screens override this to fetch the current page using PageNumber and PageSize and to
    /// fill the totals; the base version does nothing.
    /// </summary>
    public virtual Task LoadData()
    {
        return Task.CompletedTask;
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


    public string Url { get; set; }

    /// <summary>
    /// Gets or sets the command.
    /// This is a DependencyProperty.
    /// </summary>
    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(
            "Command",
            typeof(ICommand),
            typeof(Pager),
            new FrameworkPropertyMetadata(propertyChangedCallback: null));
}
