/*
 * View model for a WPF control that issues building cards. Loaded checks permission 19, caches the
 * system config, fills the building and employee lists from the server and fetches a replace
 * number. MakeCard checks that 1 to 5 buildings are ticked, checks the expiry date and card holder
 * against the cached config, and asks for confirmation. It then writes the card through the reader
 * service, reads it back and posts a record to the server. MakeCard reads _systemConfig, so Loaded
 * must have run first.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Dtos.Buildings;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Json;
using System.Windows;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods;
using Z.ExtensionMethods.VB;
using SysPowerServices = ObdaNo.Shared.Services.SysPowerServices;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard;

public partial class BuildingCardViewModel : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{
    private readonly HttpClient httpClient;
    private readonly SysPowerServices sysPowerServices;
    private readonly SystemConfigService systemConfigService;
    private readonly ReaderService readerService;
    private readonly CheckRewriterService checkRewriterService;
    /// <summary>
    /// Shared client state: IsMakingCard is raised while a card is being written, and UserId is
    /// stored as the record's operator.
    /// </summary>
    private readonly ClientVar clientVar;

    /// <summary>
    /// 楼栋(集合)
    /// </summary>
    [ObservableProperty] private ObservableCollection<BuildingDto> buildings;

    /// <summary>
    /// 楼栋(选中行)
    /// </summary>
    [ObservableProperty] private BuildingDto? selectedBuildingRow;

    /// <summary>
    /// 楼栋(已选数量)
    /// </summary>
    [ObservableProperty] private string? selectedBuildingCount;


    /// <summary>
    /// 楼栋事件行
    /// </summary>
    public RoutedEventHandler BuildingsRowClickHandle => async (_, _) =>
    {
        // The limit is applied after the click has already toggled the row. For example, with 5
        // ticked and a sixth checked, the count is 6, so the selected row is unticked again and an
        // error is shown.
        if (Buildings.Count(r => r.IsChecked) > 5 && SelectedBuildingRow != null)
        {
            SelectedBuildingRow.IsChecked = false;
            await View.ShowError((string)L.Text["楼栋数量最多选5个"]);
        }

        // Recomputed after any rollback, so the counter shows the final state, e.g. "5/5" in the
        // case above.
        SelectedBuildingCount = $"{Buildings.Count(r => r.IsChecked)}/5";
    };

    /// <summary>
    /// 有效期
    /// </summary>
    [ObservableProperty] private DateTime expirationDate = DateTime.Now.AddDays(2);

    /// <summary>
    /// 持卡人(集合)
    /// </summary>
    [ObservableProperty] private ObservableCollection<Employees>? employees = [];

    /// <summary>
    /// 持卡人(已选集合)
    /// </summary>
    [ObservableProperty] private Employees? selectedEmployees;

    /// <summary>
    /// 备注
    /// </summary>
    [ObservableProperty] private string? remark;

    /// <summary>
    /// 通道模式
    /// </summary>
    [ObservableProperty] private bool chanelMode;

    /// <summary>
    /// 通道模式是否可用
    /// </summary>
    [ObservableProperty] private bool chanelModeIsEnabled;


    /// <summary>
    /// 可开数据库锁
    /// </summary>
    [ObservableProperty] private bool openDBLock = true;

    /// <summary>
    /// 自动挂失前卡
    /// </summary>
    [ObservableProperty] private bool replaceLastOne;

    /// <summary>
    /// 自动挂失前卡是否可用
    /// </summary>
    [ObservableProperty] private bool replaceLastOneIsEnabled;

    /// <summary>
    /// 替代No
    /// </summary>
    [ObservableProperty] private int replaceNo;

    /// <summary>
    /// Fetched once in Loaded. MakeCard reads its CheckDateValid and CheckSpecialCardUser flags.
    /// </summary>
    private SystemConfig _systemConfig;

    public BuildingCardViewModel(HttpClient httpClient, SysPowerServices sysPowerServices,
        SystemConfigService systemConfigService, ReaderService readerService, CheckRewriterService checkRewriterService,
        ClientVar clientVar)
    {
        this.httpClient = httpClient;
        this.sysPowerServices = sysPowerServices;
        this.systemConfigService = systemConfigService;
        this.readerService = readerService;
        this.checkRewriterService = checkRewriterService;
        this.clientVar = clientVar;

        // Created here so the row handler and Loaded can use it straight away; Employees gets its
        // empty collection from its field initializer.
        Buildings = new ObservableCollection<BuildingDto>();
    }

    /// <summary>
    /// 页面加载
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public override async Task Loaded(object sender, EventArgs e)
    {
        // Without permission, HasPower shows the server errors, then the no-access page replaces
        // the content and nothing is loaded.
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }

        // Only the first load hits the server; later loads reuse the cached config.
        if (_systemConfig.IsNull()) _systemConfig = await systemConfigService.GetConfigAsync();


        //楼栋
        var resultBuildings =
            await httpClient.PostAsync<List<BuildingDto>>("/Api/Building/ReadAll");
        // An early return here also skips loading employees and the replace number.
        if (!resultBuildings.Succeeded)
        {
            await View.ShowError(resultBuildings.Errors);
            return;
        }

        Buildings.ClearAll().AddRange(resultBuildings.Data.ToArray());
        // The counter is reset for the freshly loaded list.
        SelectedBuildingCount = "0/5";


        //查询服务器中员工信息
        var resultEmployees =
            await httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
        if (!resultEmployees.Succeeded)
        {
            await View.ShowError(resultEmployees.Errors);
            return;
        }

        Employees.ClearAll().AddRange(resultEmployees.Data.ToArray());

        //代号
        await GetReplaceNo(ReplaceLastOne);
    }

    /// <summary>
    /// Succeeds only when the server grants power 19. showError lets a caller check quietly without
    /// a dialog.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var resultGetPower = await sysPowerServices.GetPower(19);
        if (resultGetPower.Succeeded) return true;
        if (showError)
            await View.ShowError(resultGetPower.Errors);
        return false;
    }

    /// <summary>
    /// 挂失前卡or取消挂失前卡
    /// </summary>
    /// <returns></returns>
    [RelayCommand]
    public async Task ReplaceLast()
    {
        // Confirmation is asked only when the box is being ticked. Declining unticks it again.
        // Either way, the replace number is refetched for the final state of the box.
        if (ReplaceLastOne)
            if ((await View.ShowConfirm((string)L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"])) !=
                System.Windows.Forms.DialogResult.Yes)
                ReplaceLastOne = false;
        await GetReplaceNo(ReplaceLastOne);
    }

    /// <summary>
    /// 获取替代码
    /// </summary>
    private async Task<bool> GetReplaceNo(bool isReplaceOld = false)
    {
        // The server returns a byte replace number for the building card type. The isReplaceOld
        // flag is passed so the number can differ when earlier cards are reported lost. On failure
        // the errors are shown and false tells the caller to stop.
        var result = await httpClient.PostJsonAsync<GetReplaceNoDto, byte>(
            "/Api/KeyCardReplaceNo/GetReplaceNo",
            new GetReplaceNoDto(KKeyCardType.BUILDING_CARD, isReplaceOld));

        if (!result.Succeeded)
        {
            await View.ShowError(result.Errors);
            return false;
        }


        ReplaceNo = result.Data;
        return true;
    }

    /// <summary>
    /// 制卡
    /// </summary>
    /// <returns></returns>
    [RelayCommand]
    public async Task MakeCard()
    {
        // Permission is checked again at issue time, not only when the page loads.
        if (!await HasPower()) return;


        //验证
        //楼栋
        if (Buildings.Count(r => r.IsChecked) <= 0)
        {
            await View.ShowError((string)L.Text["至少选择一个楼栋"]);
            return;
        }

        if (Buildings.Count(r => r.IsChecked) > 5)
        {
            await View.ShowError((string)L.Text["楼栋数量最多选5个"]);
            return;
        }

        //替代码
        if (!await GetReplaceNo(ReplaceLastOne))
            return;

        //有效期
        if (_systemConfig.CheckDateValid == true && !readerService.CheckValidDateTime(ExpirationDate))
        {
            await View.ShowError((string)L.Text["无效的有效期"]);
            return;
        }

        if (_systemConfig.CheckSpecialCardUser == true && SelectedEmployees == null)
        {
            await View.ShowError((string)L.Text["持卡人不能为空"]);
            return;
        }

        //预处理
        if (!await checkRewriterService.PreparedIssue(View)) return;

        //提示用
        if (await View.ShowConfirm((string)L.Text["是否确定要制作楼栋卡?"]) != System.Windows.Forms.DialogResult.Yes)
            return;

        try
        {
            // Set before any write. The finally block clears it on every exit path, including
            // returns inside the loop.
            clientVar.IsMakingCard = true;

            // The flag byte combines OpenDBLock and ChanelMode with three fixed arguments.
            byte flags = readerService.GetMakeCardFlagsValue(OpenDBLock, ChanelMode, false, false, true);


            // Codes of the ticked buildings are joined with dots, e.g. "A1" and "B2" become
            // "A1.B2". The same string is written to the card and stored in the record.
            var buildingCodes = string.Join(".", Buildings.Where(b => b.IsChecked).Select(b => b.BuildingCode));
            // Captured once, so a retry writes the same issue time that is later saved as
            // CheckInDate.
            var issueDate = DateTime.Now;

            // The loop repeats only when the write fails and the user chooses retry. A success
            // ends with break, and every other failure returns.
            while (true)
            {
                var writeCardInfo = await readerService.LS_MakeBuildingCard(
                    buildingCodes,
                    issueDate, ExpirationDate, flags, ReplaceNo);

                // Status 0 marks a failed write; the translated message is shown with a retry
                // prompt.
                if (writeCardInfo.Status == 0)
                {
                    var confirm = await View.ShowConfirm(writeCardInfo.Message.TranslateErrorX(),
                        (string)L.Text["制卡失败,是否重试?"]);
                    if (confirm == System.Windows.Forms.DialogResult.Yes) continue;
                    return;
                }

                var cardCode = writeCardInfo.Data;

                // The card is read back so that the record uses the values actually written.
                var readCardInfo = await readerService.LS_GetCardInformation(1720210858);

                if (readCardInfo.Status == 0)
                {
                    await View.ShowError(readCardInfo.Message.TranslateErrorX());
                    return;
                }


                // The expiry date read from the card overwrites the one entered, so the UI and
                // CheckOutDate match the card.
                ExpirationDate = readCardInfo.Data.EDateTime.ToDateTime();
                // ReplaceNo came from the server as a byte, so the cast back to byte keeps its
                // value.
                var makeCardRecord = new MakeCardRecord
                {
                    CardCode = cardCode, CardTypeCode = KKeyCardType.BUILDING_CARD, CardType = "BUILDING_CARD",
                    UserID = SelectedEmployees?.EmpID, UserName = SelectedEmployees?.EmpName,
                    IDCode = SelectedEmployees?.EmpID, IDType = "Others", Operator = clientVar.UserId,
                    ChanelMode = ChanelMode, CanOpenDBLock = OpenDBLock, ReplaceNo = (byte)ReplaceNo,
                    CheckInDate = issueDate, CheckOutDate = ExpirationDate,
                    BuildingCode = buildingCodes, Remark = Remark
                };

                //制卡记录  
                var resultMakeCardRecord =
                    await httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeBuildingCardRecord",
                        makeCardRecord);

                if (!resultMakeCardRecord.Succeeded)
                {
                    await View.ShowError(resultMakeCardRecord.Errors);
                    return;
                }

                // Cleared after a success so the next card does not report earlier cards lost
                // unless the box is ticked again.
                ReplaceLastOne = false;

                await View.ShowInfo((string)L.Text["制卡成功"], "Information");

                buildingCodes = null;
                cardCode = null;

                break;
            }
        }
        finally
        {
            clientVar.IsMakingCard = false;
        }
    }

    /// <summary>
    /// 切换通道模式和自动挂失前卡的可用状态
    /// </summary>
    [RelayCommand]
    public void Toggle()
    {
        // Both start false and are flipped together, so they stay in step.
        ChanelModeIsEnabled = !ChanelModeIsEnabled;
        ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;
    }

    /// <summary>
    /// 关闭
    /// </summary>
    [RelayCommand]
    public void Close()
    {
        // Closes the hosting view.
        View.Close();
    }
}
