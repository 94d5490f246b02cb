/*
 * Backs a card-information query page. On load it checks a permission. It then fills the state
 * filter with an "All" entry (TypeCode -1) followed by the injected card states, fills the key
 * card types, and sets a new query model. Rows reach the grid through QueryDataCallBack, which
 * also shows the empty-data placeholder when a result has no rows. Export fetches every matching
 * row again over HTTP and writes it to Excel using the view's grid columns. Delete removes only
 * cards in state 2 or 4 and then re-queries, and ViewMakeCardRecord opens a record dialog for the
 * selected card's code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Domain.Model;
using Domain.Shared;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Model.Models.CardStates;
using ObdaNo.Domain.Model.QueryModels;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using ObdaNo.Shared.Views.QueryReport;
using Furion;
using Furion.Extensions;
using Furion.Localization;
using Furion.UnifyResult;
using MiniExcelLibs;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.QueryReport;

public partial class CardInfoViewModel : UserControlViewModelBase
{
    private readonly HttpClient httpClient;
    private readonly SysPowerServices sysPowerServices;
    /// <summary>
    /// Lookup sources that Loaded copies into CardStates and KeyCardTypes each time the page loads.
    /// </summary>
    private CardType cardType;
    private CardStates allCardStates;

    /// <summary>
    /// Only stores dependencies and creates empty collections, so bindings see empty lists until
    /// Loaded runs.
    /// </summary>
    public CardInfoViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, CardType cardType, CardStates cardStates)
    {

        this.httpClient = httpClient;
        this.sysPowerServices = sysPowerServices;
        this.cardType=cardType;
        this.allCardStates = cardStates;
        CardStates = new ObservableCollection<SysType>();
        CardInfoDtos = new ObservableCollection<CardInfoDto>();
        // Stays hidden until a callback reports a page with zero rows.
        EmptyDataTemplateVisibility = Visibility.Collapsed;
        KeyCardTypes = [];
    }

    /// <summary>
    /// 查询条件：使用权限
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SysType> cardStates;

    /// <summary>
    /// 查询条件：选中的使用权限
    /// </summary>
    [ObservableProperty]
    private SysType selectedCardState;

    [ObservableProperty]
    private ObservableCollection<CardInfoDto> cardInfoDtos;

    /// <summary>
    /// 选中的行
    /// </summary>
    [ObservableProperty]
    private CardInfoDto? selectedRow;

    [ObservableProperty]
    private Visibility emptyDataTemplateVisibility;

    [ObservableProperty]
    private ObservableCollection<SysType> keyCardTypes;


    //判断表格是否有权限查询
    private async Task<bool> HasPower(bool ShowError = true)
    {
        // Only Succeeded decides access. Every caller here uses the default ShowError, so a denial
        // always shows the returned errors before the caller stops.
        var resultDto = await sysPowerServices.GetPower(30, "");
        if (resultDto.Succeeded)
        {
            return true;
        }
        else
        {
            if (ShowError)
                await View.ShowError(resultDto.Errors, "Error");
            return false;
        }
    }


    public override async Task Loaded(object sender, EventArgs e)
    {
        //没有权限就禁止进入此页面

        if (!await HasPower())
        {
            // The page is replaced and no lookups are filled, so no query model is ever set.
            View.ShowNoAccessPage();
            return;
        }

        // ClearAll runs first so repeated Loaded calls do not duplicate entries, and the "All"
        // entry (TypeCode -1) always sits at the top.
        CardStates.ClearAll().AddItem(new SysType() { TypeCode = -1, TypeName = L.Text["全部"] }).AddRange(allCardStates.Items.ToArray());

        KeyCardTypes.ClearAll().AddRange(cardType.Items.ToArray());

        QueryData();

    }


    /// <summary>
    /// 查询条件Model
    /// </summary>
    [ObservableProperty]
    private CardInfoQueryModel queryModel;


    [RelayCommand]
    public void QueryData()
    {
        // This makes no HTTP call and only replaces QueryModel. With no selection State is null,
        // and picking "All" sends -1.
        QueryModel = new CardInfoQueryModel() { State = SelectedCardState?.TypeCode };
    }

 

    [RelayCommand]
    public void QueryDataCallBack(PagerDto<CardInfoDto> cardInfoDtos)
    {
        // The placeholder is set from the incoming page's count, and the grid rows are then
        // replaced wholesale with that page's data.
        EmptyDataTemplateVisibility = cardInfoDtos.Datas.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        CardInfoDtos.ClearAll().AddRange(cardInfoDtos.Datas.ToArray());
    }

    [RelayCommand]
    public async Task Export()
    {
        using Loading? loading = View.ShowLoading("Loading");
        //导出之前再查一次库，保证数据的准确性
        QueryDto<CardInfoQueryModel> query = new QueryDto<CardInfoQueryModel>(new CardInfoQueryModel() { State = SelectedCardState?.TypeCode },new PaginationModel() { DisablePager=true });
        // Uses the same state filter as QueryData, but DisablePager requests every matching row in
        // one response instead of a page.
        var resultDto = await httpClient.PostJsonAsync<QueryDto<CardInfoQueryModel>,PagerDto<CardInfoDto>>($"/Api/CardState/GetCardInfo", query);
        if (!resultDto.Succeeded)
        {
            await View.ShowError( resultDto.Errors, "Error");
            return;
        }

        // Column layout comes from the view's QueryDataGrid, while the rows come from the fresh
        // server result, not from the rows currently shown.
        await ExcelHelper.ExportExcelFromDataGridUseDatas(this, View.AS<CardInfoView>().QueryDataGrid,resultDto.Data.Datas);

    }



    /// <summary>
    /// Checks run in order: selection, confirmation, permission, then card state. A user without
    /// permission therefore still sees the confirmation before being refused.
    /// </summary>
    [RelayCommand]
    public async Task Delete()
    {
        //判断有没有选中
        if (SelectedRow is null)
        {
            return;
        }

        //提示Question，询问是否要删除所选
        if (await View.ShowConfirm(L.Text["真的要删除所选的记录吗？"], "Question") != DialogResult.Yes)
        {
            return;
        }


        //没有权限就不能删除
        if (!await HasPower())
        {
            return;
        }


        //如果卡状态是已挂失，则可以直接真正删除卡
        //如果卡状态是已注销，则可以直接真正删除卡
        if (  SelectedRow.State == 2 || SelectedRow.State == 4)
        {
            //远程调用API
            var resultDto = await httpClient.PostAsync<bool>($"/Api/CardState/DeleteByCardCode/{SelectedRow.CardCode}");
            if (!resultDto.Succeeded)
            {
                await View.ShowError(resultDto.Errors, "Error");

                return;
            }

            // The message shown comes from the server result.
            await View.ShowInfo( resultDto.Message, "Information");

            //刷新界面
            QueryData();

        }
        else
        {
            //其余提示操作错误
            await View.ShowError(L.Text["只能删除已经挂失的卡"], "Error");
            return;
        }
    }


    [RelayCommand]
    public void ViewMakeCardRecord()
    {
        //判断有没有选中
        if (SelectedRow is null)
        {
            return;
        }


        // The dialog view is taken from the service container, and its view model is configured
        // before the dialog is shown.
        var view = Ioc.Default.GetRequiredService<MakeCardRecordView>();

        var viewModel = view.ViewModel.AS<MakeCardRecordViewModel>();

        viewModel.TitleVisibility = Visibility.Visible;
        // A fixed 2000–2080 window, so the dialog's date filter spans that whole range for this
        // card.
        viewModel.StartDate = "2000-01-01".ToDateTime();
        viewModel.EndDate = "2080-01-01".ToDateTime();
        viewModel.CardCode = SelectedRow.CardCode;

        //设置弹框尺寸
        view.ShowDialog(View!.ParentView, false, width: 960, height: 768, sizeToContent: true);
    }

}
