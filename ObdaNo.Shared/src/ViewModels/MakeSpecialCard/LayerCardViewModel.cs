/*
 * Drives a screen that writes a floor access card through a card reader and then records it on a
 * server. On load it checks permission, reads the system config, sets the layer limit, fills the
 * building and employee lists over HTTP and fetches a replace number. Choosing a building reloads
 * its layer list, and row clicks keep the checked layers within MaxBuildingLayerCount. MakeCard
 * checks every input, writes the card in a retry loop, reads the card back and posts a
 * MakeCardRecord. clientVar.IsMakingCard is raised only while that command runs.
 */
#pragma warning disable CS0105
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Z.ExtensionMethods.VB;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model.Dtos.BuildingLayers;
using ObdaNo.Domain.Model.Dtos.Buildings;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using Microsoft.Extensions.Localization;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Forms;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard;

public partial class LayerCardViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, SystemConfigService systemConfigService, ReaderService readerService, CheckRewriterService checkRewriterService, ClientVar clientVar)
    : Base.UserControlViewModelBase
{
    #region 属性

    /// <summary>
    /// 楼栋
    /// </summary>
    [ObservableProperty] private ObservableCollection<BuildingDto> buildings = [];

    /// <summary>
    /// 选择的楼栋
    /// </summary>
    [ObservableProperty] private BuildingDto? selectedBuilding;

    /// <summary>
    /// Set on the first Loaded and read by MakeCard's checks, so it is null until Loaded gets past
    /// the permission check.
    /// </summary>
    public SystemConfig SystemConfig { get; set; }

    /// <inheritdoc />
    public override async Task Loaded(object sender, EventArgs e)
    {
        // Without permission 20 the no-access page is shown and nothing is loaded.
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }

        // ??= keeps a config that is already loaded, so a second Loaded does not fetch it again.
        SystemConfig ??= await systemConfigService.GetConfigAsync();
        // 15 only when the extend flag is exactly true and the reader is the Dll type; a null flag
        // or any other reader gives 5.
        MaxBuildingLayerCount = SystemConfig.System_EnableExtendLayerCard == true && clientVar is {ReaderType: ReaderType.Dll} ? 15 : 5;
        var result = await httpClient.PostAsync<List<BuildingDto>>("/Api/Building/ReadAll");
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return;
        }

        // Setting SelectedBuilding fires OnSelectedBuildingChanged, which loads the layers of the
        // first building.
        Buildings.ClearAll().AddRange(result.Data.ToArray());
        SelectedBuilding = Buildings.FirstOrDefault();
        SelectedBuildingLayerCount = $"0/{MaxBuildingLayerCount}";
        var result2 = await httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
        if (!result2.Succeeded)
        {
            await View.ShowError(result2.Errors, "Error");
            return;
        }

        Employees.ClearAll().AddRange(result2.Data.ToArray());
        // Uses ReplaceLastOne as it stands, which is false on a fresh view.
        await GetReplaceNo(ReplaceLastOne);
    }

    /// <summary>
    /// When showError is false, a denial returns false without a message.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var result = await sysPowerServices.GetPower(20);
        if (result.Succeeded) return true;
        //没有权限
        if (showError) await View.ShowError(result.Errors, "Error");
        return false;
    }

    /// <summary>
    /// Stays 5 until Loaded recomputes it.
    /// </summary>
    public int MaxBuildingLayerCount { get; set; } = 5;

    /// <summary>
    /// Runs after the click has already toggled the row. With a max of 5, checking a sixth row
    /// gives a count of 6 &gt; 5, so the selected row is unchecked again; MakeCard repeats this
    /// limit check before writing.
    /// </summary>
    public RoutedEventHandler BuildingLayersRowClickHandle => async (_, _) =>
    {
        if (BuildingLayers.Count(r => r.IsChecked) > MaxBuildingLayerCount && SelectedBuildingLayer is not null)
        {
            SelectedBuildingLayer.IsChecked = false;
            await View.ShowError(L.Text["楼层数量最多选{0}个", MaxBuildingLayerCount], "Error");
        }

        // Recounted after any uncheck above, giving text such as "3/5".
        SelectedBuildingLayerCount = $"{BuildingLayers.Count(r => r.IsChecked)}/{MaxBuildingLayerCount}";
    };

    /// <summary>
    /// 楼层列表
    /// </summary>
    [ObservableProperty] private ObservableCollection<BuildingLayerDto> buildingLayers = [];

    /// <summary>
    /// 选择的楼层
    /// </summary>
    [ObservableProperty] private BuildingLayerDto? selectedBuildingLayer;

    [ObservableProperty] private string? selectedBuildingLayerCount;

    [ObservableProperty] private ObservableCollection<Employees> employees = [];

    [ObservableProperty] private Employees? selectedEmployees;

    [ObservableProperty] private string? remark;

    [ObservableProperty] private bool chanelMode;

    [ObservableProperty] private bool chanelModeIsEnabled;

    [ObservableProperty] private bool openDBLock;


    /// <summary>
    /// Sequence number that lets ReadBuildingLayer drop responses that arrive after a newer request
    /// has started.
    /// </summary>
    private int _layerRequest;

    /// <summary>
    /// 读取楼栋层列表
    /// </summary>
    public async Task ReadBuildingLayer()
    {
        // Clearing before the await keeps the previous building's layers off screen while the new
        // ones load.
        var request = ++_layerRequest;
        BuildingLayers.Clear();
        SelectedBuildingLayerCount = $"0/{MaxBuildingLayerCount}";
        if (SelectedBuilding?.BuildingCode.IsNotNullOrEmpty() == true)
        {
            // ShowAll is changed on the selected building object itself before it is posted.
            SelectedBuilding.ShowAll = false;
            var result = await httpClient.PostJsonAsync<BuildingDto, List<BuildingLayerDto>>("/Api/BuildingLayer/GetLayerList", SelectedBuilding);
            // If building A (request 1) and then B (request 2) are chosen quickly, A's late reply
            // sees _layerRequest == 2 and is dropped, errors included.
            if (request != _layerRequest) return;
            if (!result.Succeeded)
            {
                await View.ShowError(result.Errors, "Error");
                return;
            }

            BuildingLayers.AddRange(result.Data.ToArray());
        }
    }

    /// <summary>
    /// A null selection returns without touching the list. Exceptions are caught here because this
    /// async void handler has no caller to pass them to.
    /// </summary>
    async partial void OnSelectedBuildingChanged(BuildingDto? oldValue, BuildingDto? newValue)
    {
        try
        {
            if (newValue is null) return;
            await ReadBuildingLayer();
        }
        catch (Exception ex)
        {
            await View.ShowError(ex.Message, "Error");
        }
    }

    #endregion

    /// <summary>
    /// 自动挂失上一张卡
    /// </summary>
    [ObservableProperty] private bool replaceLastOne = false;

    /// <summary>
    /// Flipped by Toggle together with ChanelModeIsEnabled.
    /// </summary>
    [ObservableProperty] private bool replaceLastOneIsEnabled;

    [RelayCommand]
    public async Task ReplaceLast()
    {
        // Any answer other than Yes turns the option back off. The replace number is fetched again
        // either way.
        if (ReplaceLastOne) //提示将会使所有卡失效
            if (await View.ShowConfirm(L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"], "Question") != DialogResult.Yes)
                ReplaceLastOne = false;
        await GetReplaceNo(ReplaceLastOne);
    }

    /// <summary>
    /// Card type 2 matches CardTypeCode 2 in the saved record. On failure the errors are shown,
    /// false is returned and ReplaceNo keeps its old value.
    /// </summary>
    private async Task<bool> GetReplaceNo(bool isReplaceOld = false)
    {
        //获取补卡序号
        var result = await httpClient.PostJsonAsync<GetReplaceNoDto, byte>("/Api/KeyCardReplaceNo/GetReplaceNo", new GetReplaceNoDto(2, isReplaceOld));
        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors, "Error");
            return false;
        }

        ReplaceNo = result.Data;
        return true;
    }

    #region 时间1

    /// <summary>
    /// Each getter replaces an unset value with a default, so the .Value reads in MakeCard always
    /// get a time. Window 1 defaults to 00:00–23:59.
    /// </summary>
    public TimeOnly? STime1
    {
        get => field ?? new TimeOnly(0, 0);
        set => SetProperty(ref field, value);
    }

    public TimeOnly? ETime1
    {
        get => field ?? new TimeOnly(23, 59);
        set => SetProperty(ref field, value);
    }

    #endregion

    #region 时间2

    /// <summary>
    /// Windows 2 and 3 default to 00:00–00:00.
    /// </summary>
    public TimeOnly? STime2
    {
        get => field ?? new TimeOnly(0, 0);
        set => SetProperty(ref field, value);
    }

    public TimeOnly? ETime2
    {
        get => field ?? new TimeOnly(0, 0);
        set => SetProperty(ref field, value);
    }

    #endregion

    #region 时间3

    public TimeOnly? STime3
    {
        get => field ?? new TimeOnly(0, 0);
        set => SetProperty(ref field, value);
    }

    public TimeOnly? ETime3
    {
        get => field ?? new TimeOnly(0, 0);
        set => SetProperty(ref field, value);
    }

    #endregion

    /// <summary>
    /// 有效期
    /// </summary>
    [ObservableProperty] private DateTime expirationDate = DateTime.Now.AddDays(2);

    /// <summary>
    /// 补卡序号
    /// </summary>
    [ObservableProperty] private int replaceNo;

    /// <summary>
    /// 制卡
    /// </summary>
    [RelayCommand]
    public async Task MakeCard()
    {
        // The finally clears IsMakingCard on every exit, including returns that come before it is
        // set.
        try
        {
            if (!await HasPower()) return;
            if (SelectedBuilding is null)
            {
                await View.ShowError(L.Text["请选择一个楼栋"], "Error");
                return;
            }

            // The checks run in order and stop at the first failure, each with its own message.
            if (BuildingLayers.Count(r => r.IsChecked) <= 0)
            {
                await View.ShowError(L.Text["至少选择一个楼层"], "Error");
                return;
            }

            if (BuildingLayers.Count(r => r.IsChecked) > MaxBuildingLayerCount)
            {
                await View.ShowError(L.Text["楼层数量最多选{0}个", MaxBuildingLayerCount], "Error");
                return;
            }

            // A null config flag counts as off here and for CheckSpecialCardUser.
            if (SystemConfig.CheckDateValid == true && readerService.CheckValidDateTime(ExpirationDate) == false)
            {
                await View.ShowError(L.Text["无效的有效期"], "Error");
                return;
            }

            if (SystemConfig.CheckSpecialCardUser == true && SelectedEmployees == null)
            {
                await View.ShowError(L.Text["持卡人不能为空"], "Error");
                return;
            }

            // A start equal to its end passes, so the 00:00–00:00 defaults are accepted.
            if (STime1 > ETime1)
            {
                await View.ShowError(L.Text["时段1时间范围错误"], "Error");
                return;
            }

            if (STime2 > ETime2)
            {
                await View.ShowError(L.Text["时段2时间范围错误"], "Error");
                return;
            }

            if (STime3 > ETime3)
            {
                await View.ShowError(L.Text["时段3时间范围错误"], "Error");
                return;
            }

            if (await View.ShowConfirm(L.Text["是否确定要制作楼层卡?"], "Question") != DialogResult.Yes) return;
            // A false result from the issue preparation stops the command before anything is
            // written.
            if (!await checkRewriterService.PreparedIssue(View)) return;
            // Refreshed right before writing so the card carries the server's current number.
            if (!await GetReplaceNo(ReplaceLastOne)) return;
            clientVar.IsMakingCard = true;
            // Flags come from OpenDBLock and ChanelMode plus fixed values for the other three
            // arguments.
            var type = readerService.GetMakeCardFlagsValue(OpenDBLock, ChanelMode, false, false, true);
            // Checked layer codes 01, 02 and 05 give "01.02.05". The same string is written to the
            // card and saved in the record.
            var layerList = string.Join(".", BuildingLayers.Where(b => b.IsChecked).Select(b => b.LayerCode));
            // Taken once, so every retry and the saved record share the same start time.
            var checkDate = DateTime.Now;
            // Loops only when a write fails and the user chooses to retry; every other path
            // returns or breaks.
            while (true)
            {
                var result = await readerService.LS_MakeFloorCard(SelectedBuilding.BuildingCode.ToInt(), layerList, STime1!.Value, ETime1!.Value, STime2!.Value, ETime2!.Value, STime3!.Value, ETime3!.Value, checkDate, ExpirationDate, type, ReplaceNo);
                // Status 0 means the write failed, and Message holds the error that is translated
                // for display.
                if (result.Status == 0)
                {
                    if (await View.ShowConfirm(WinWpf.Shared.Extensions.LanguageHelperExtension.TranslateErrorX(result.Message), L.Text["制卡失败,是否重试?"]) == DialogResult.Yes)
                        continue;

                    return;
                }

                var cardResult = result.Data;

                // The card is read back and its stored end date replaces ExpirationDate, so the
                // record matches what the card actually holds.
                var resultCardInfo = await readerService.LS_GetCardInformation();
                if (resultCardInfo.Status == 0)
                {
                    await View.ShowError(WinWpf.Shared.Extensions.LanguageHelperExtension.TranslateErrorX(resultCardInfo.Message), "Error");
                    return;
                }

                ExpirationDate = resultCardInfo.Data.EDateTime.ToDateTime();

                var entity = new MakeCardRecord
                {
                    CardCode = cardResult,
                    UserID = SelectedEmployees?.EmpID,
                    UserName = SelectedEmployees?.EmpName,
                    CardTypeCode = 2,
                    CardType = "FLOOR_CARD",
                    IDCode = SelectedEmployees?.EmpID,
                    IDType = "Others",
                    Operator = clientVar.UserId,
                    ChanelMode = ChanelMode,
                    CanOpenDBLock = OpenDBLock,
                    ReplaceNo = (byte)ReplaceNo,
                    CheckInDate = checkDate,
                    CheckOutDate = ExpirationDate,
                    BuildingCode = SelectedBuilding.BuildingCode,
                    LayerList = layerList,
                    TimeSection1 = $"{STime1!.Value:HH:mm:ss}-{ETime1!.Value:HH:mm:ss}",
                    TimeSection2 = $"{STime2!.Value:HH:mm:ss}-{ETime2!.Value:HH:mm:ss}",
                    TimeSection3 = $"{STime3!.Value:HH:mm:ss}-{ETime3!.Value:HH:mm:ss}",
                    Remark = Remark,
                };

                // If this post fails, the card is already written but no record is kept; only the
                // errors are shown.
                var result2 = await httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeLayerCardRecord", entity);
                if (!result2.Succeeded)
                {
                    await View.ShowError(result2.Errors, "Error");
                    return;
                }

                // Cleared after success so the next card does not invalidate earlier cards unless
                // the option is chosen again.
                ReplaceLastOne = false;
                await View.ShowInfo(L.Text["制卡成功"], "Information");
                break;
            }
        }
        finally
        {
            clientVar.IsMakingCard = false;
        }
    }

    /// <summary>
    /// Flips both enabled flags at once, so they stay in step with each other.
    /// </summary>
    [RelayCommand]
    public void Toggle()
    {
        ChanelModeIsEnabled = !ChanelModeIsEnabled;
        ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;
    }

    [RelayCommand]
    public void Close() => View.Close();
}
