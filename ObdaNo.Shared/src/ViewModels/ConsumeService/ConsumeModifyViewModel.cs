/*
 * Backs a screen for finding checked-in card records and editing their consumption orders. Loading
 * checks permission, fills the enabled consumption types and then runs the record query built from
 * the name, card and room filters. The first record found becomes the selection. Each selection
 * change loads that record's order details, with a version counter so only the newest request
 * fills the list. Editing needs a selection and permission, opens a dialog given the selected
 * record, and then reloads the details.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Input;
using ObdaNo.Domain.Model.Entities;
using  ObdaNo.Shared.Services;
using Furion.Localization;
using Furion.UnifyResult;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Models.QueryReports;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.ConsumeService.ConsumeOrderDetails;
using ObdaNo.Shared.Views.ConsumeService.ConsumeOrderDetails;
using WinWpf.Shared.Extensions;
using static System.Net.Mime.MediaTypeNames;

namespace ObdaNo.Shared.ViewModels.ConsumeService;

public partial class ConsumeModifyViewModel : UserControlViewModelBase
{
    #region http
    private readonly HttpClient _httpClient;
    private readonly SysPowerServices _sysPowerServices;
    /// <summary>
    /// Raised by every GetConsumeOrderDetail call, so a reply can tell whether a newer call has
    /// started since it was sent.
    /// </summary>
    private int _detailLoadVersion;
    
    #endregion

    [ObservableProperty] private string _userName;
    [ObservableProperty] private string _cardCode;
    [ObservableProperty] private string _roomName;
    [ObservableProperty] private ObservableCollection<MakeCardRecord> _consumeOrders;
    [ObservableProperty] private Visibility _consumeOrdersVisibility;
    
    [ObservableProperty]
    private MakeCardRecord? _selectedConsumeOrder;
    
    [ObservableProperty] private ObservableCollection<CardConsumeOrders> _consumeOrderDetails;
    [ObservableProperty] private Visibility _consumeOrderDetailsVisibility;

    [ObservableProperty] private ObservableCollection<CardConsumeType> _cardConsumeTypes;

    /// <summary>
    /// 构造函数
    /// </summary>
    public ConsumeModifyViewModel(HttpClient httpClient, 
        SysPowerServices sysPowerServices
        )
    {
        _httpClient = httpClient;
        _sysPowerServices = sysPowerServices;
        ConsumeOrders = new ObservableCollection<MakeCardRecord>();
        ConsumeOrdersVisibility = Visibility.Collapsed;
        ConsumeOrderDetails= new ObservableCollection<CardConsumeOrders>();
        ConsumeOrderDetailsVisibility = Visibility.Collapsed;
        CardConsumeTypes = [];
    }
    
    /// <summary>
    /// 用户权限
    /// </summary>
    /// <returns>data</returns>
    private async Task<bool> HasPower(bool showError=true)
    {
        // Only Succeeded is read; on failure the errors are shown unless showError is false.
        var result = await _sysPowerServices.GetPower(50, "");
        if (result.Succeeded)
        {
            return true;
        }

        if (showError)
        {
            await View.ShowError(result.Errors, "Error");
        }

        return false;
    }
    
    /// <summary>
    /// 界面加载
    /// </summary>
    public override async Task Loaded(object sender, EventArgs e)
    {
        // Without permission the no-access page replaces the screen and nothing is fetched.
        if (! await HasPower(true))
        {
            View.ShowNoAccessPage();
            return;
        }
        
        // If the consumption types fail to load, the method returns before the record query runs.
        var checkResult = await _httpClient.PostAsync<List<CardConsumeType>>("/Api/CardConsumeType/ReadAllEnable");
        if (!checkResult.Succeeded)
        {
            await View.ShowError(checkResult.Errors, "Error");
            return;
        }
        CardConsumeTypes.ClearAll().AddRange(checkResult.Data.ToArray());
        
        await GetCheckedInConsumeOrder();
    }
    
    [RelayCommand]
    public async Task GetCheckedInConsumeOrder()
    {
        using var loading = View.ShowLoading("Loading");
        var queryModel = new MakeCardRecordQueryModel
        {
            UserName = UserName,
            CardCode = CardCode,
            RoomName = RoomName
        };
        // Empty filter fields are sent as they are in the query model.
        var checkResult = await _httpClient.PostJsonAsync<MakeCardRecordQueryModel, List<MakeCardRecord>>(
            "/Api/CardConsumeOrders/GetCheckedInConsumeOrder",
            queryModel);
        if (!checkResult.Succeeded)
        {
            await View.ShowError(checkResult.Errors, "Error");
            return;
        }
        ConsumeOrders.ClearAll().AddRange(checkResult.Data.ToArray());
        // Visible only when no records came back, Collapsed otherwise.
        ConsumeOrdersVisibility = ConsumeOrders.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        // Setting the selection raises OnSelectedConsumeOrderChanged, which loads the details. If
        // the first record equals the current selection, the change handler does not run.
        SelectedConsumeOrder = ConsumeOrders.FirstOrDefault();
    }
    
    /// <summary>
    /// 获取消费单详情
    /// </summary>
    /// <param name="consumeOrder"></param>
    public async Task GetConsumeOrderDetail(MakeCardRecord? consumeOrder)
    {
        // For example, if call 1 is still waiting when call 2 starts, the counter reaches 2. Call
        // 1 then sees 1 != 2 and drops its reply.
        var version = ++_detailLoadVersion;
        try
        {
            // The list is cleared before the null check, so clearing the selection empties the
            // details.
            ConsumeOrderDetails.ClearAll();
            if (consumeOrder is null)
            {
                return;
            }
            
            var checkResult = await _httpClient.PostAsync<List<CardConsumeOrders>>(
                $"{"/Api/CardConsumeOrders/GetConsumeOrderDetailByOrderNo"}/{consumeOrder.AutoCode}");
            // A reply belonging to an older call is discarded so it cannot mix rows into the newer
            // list.
            if (version != _detailLoadVersion)
            {
                return;
            }
            if (!checkResult.Succeeded)
            {
                await View.ShowError(checkResult.Errors, "Error");
                return;
            }

            ConsumeOrderDetails.AddRange(checkResult.Data.ToArray());
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
        }
        finally
        {
            // Runs on every exit, including null and stale returns, so Visible marks an empty
            // detail list.
            ConsumeOrderDetailsVisibility =
                ConsumeOrderDetails.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    [RelayCommand]
    public async Task Modify()
    {
        if (SelectedConsumeOrder is null)
        {
            await View.ShowInfo(L.Text["请选择要修改的记录"], "Information");
            return;
        }

        // Permission is checked again here, but a failure only shows the error and leaves the page
        // in place.
        if (! await HasPower(true))
        {
            return;
        }

        var window = Ioc.Default.GetRequiredService<EditOrderTimesView>();
        // The dialog's view model receives the selected record before the dialog is shown over
        // this view's parent window.
        window.ViewModel.AS<EditOrderTimesViewModel>().SelectedConsumeOrder = SelectedConsumeOrder;
        window.ShowDialog((Window)View.ParentView,false);
        
        
        // Reloads the details of the same record after the dialog call so its edits appear.
        await GetConsumeOrderDetail(SelectedConsumeOrder);
    }

    /// <summary>
    /// The async lambda returns void, so errors are caught and shown here rather than escaping the
    /// event.
    /// </summary>
    public MouseButtonEventHandler ConsumeOrders_OnMouseDoubleClick => async (_, _) =>
    {
        try
        {
            await Modify();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.ToString(), "Error");
        }
    };


    /// <summary>
    /// An async void change hook, so any exception must be handled inside it.
    /// </summary>
    async partial void  OnSelectedConsumeOrderChanged(MakeCardRecord? oldValue, MakeCardRecord? newValue)
    {
        try
        {
            await GetConsumeOrderDetail(newValue);
        }
        catch (Exception ex)
        {
             await View.ShowError(ex.Message, "Error");
        }
    }
}
