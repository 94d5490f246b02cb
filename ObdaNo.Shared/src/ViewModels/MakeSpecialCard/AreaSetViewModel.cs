/*
 * A view model that lets an operator holding the required permission write an area setting card
 * and record it on the server. Loaded checks the permission, caches the system configuration and
 * fills the employee and area lists from HTTP endpoints. It then asks the server for the current
 * replace number. MakeCard validates the input, refreshes that replace number and writes the card
 * through the reader service, retrying if the user asks. It reads the card back, posts a
 * MakeCardRecord and keeps _clientVar.IsMakingCard set only while this runs.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Application.Contracts.Dtos.KeyCardReplaceNos;
using ObdaNo.Domain.Model.Dtos.AreaInfo;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using Furion.Localization;
using Furion.UnifyResult;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using System.Windows.Forms;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using Z.ExtensionMethods.VB;
using static System.Net.Mime.MediaTypeNames;
using Application = System.Windows.Application;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard;

public partial class AreaSetViewModel(HttpClient httpClient, SysPowerServices sysPowerServices, SystemConfigService systemConfigService, ReaderService readerService, CheckRewriterService checkRewriterService, ClientVar clientVar) : ObdaNo.Shared.ViewModels.Base.UserControlViewModelBase
{
    private readonly HttpClient _httpClient = httpClient;
    private readonly SysPowerServices _sysPowerServices = sysPowerServices;
    private readonly SystemConfigService _systemConfigService = systemConfigService;
    private readonly ReaderService _readerService = readerService;
    private readonly CheckRewriterService _checkRewriterService = checkRewriterService;
    private readonly ClientVar _clientVar = clientVar;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SetAllAreaVisibility))]
    private bool setAllArea;

    /// <summary>
    /// Recomputed whenever SetAllArea changes, through the NotifyPropertyChangedFor attribute
    /// above, so the all-areas panel shows or hides with the flag.
    /// </summary>
    public Visibility SetAllAreaVisibility => !SetAllArea ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// Defaults to true, so the single-area mode and its panel are active when the view first
    /// opens.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SetOneAreaVisibility))]
    private bool setOneArea = true;

    public Visibility SetOneAreaVisibility => !SetOneArea ? Visibility.Collapsed : Visibility.Visible;

    [ObservableProperty]
    private ObservableCollection<AreaInfoDto> areaInfos = [];

    [ObservableProperty]
    private AreaInfoDto selectedAreaInfo;

    /// <summary>
    /// Defaults to one year after the view model is created, and MakeCard overwrites it with the
    /// date read back from the card.
    /// </summary>
    [ObservableProperty]
    private DateTime expirationDate = DateTime.Now.AddDays(365);

    [ObservableProperty]
    private ObservableCollection<Employees> employees = [];

    [ObservableProperty]
    private Employees _selectedEmployees;

    [ObservableProperty]
    private string remark;

    [ObservableProperty]
    private bool _replaceLastOne;

    [ObservableProperty]
    private bool _replaceLastOneIsEnabled = false;

    /// <summary>
    /// Holds 1 only until GetReplaceNo stores the server's value, which Loaded, ReplaceLast and
    /// MakeCard each request.
    /// </summary>
    [ObservableProperty]
    private int _replaceNo = 1;

    private SystemConfig _systemConfig;

    /// <summary>
    /// Every permission check in this class goes through here with the default showError, so a
    /// denied call always shows the server's errors before returning false.
    /// </summary>
    private async Task<bool> HasPower(bool showError = true)
    {
        var resultDto = await _sysPowerServices.GetPower(23);
        if (resultDto.Succeeded)
            return true;

        if (showError)
            await View.ShowError(resultDto.Errors, "Error");

        return false;
    }

    /// <summary>
    /// Each request that fails shows its errors and stops the method, so the lists loaded later
    /// keep their previous contents.
    /// </summary>
    public override async Task Loaded(object sender, EventArgs e)
    {
        if (!await HasPower())
        {
            View.ShowNoAccessPage();
            return;
        }
        // The ??= fetches the configuration only once per instance; MakeCard reads it without a
        // null check, so it relies on Loaded having run first.
        _systemConfig ??= await _systemConfigService.GetConfigAsync();
        var resultDtoEmployees = await _httpClient.PostAsync<List<Employees>>("/Api/Employees/ReadAll/1");
        if (!resultDtoEmployees.Succeeded)
        {
            await View.ShowError(resultDtoEmployees.Errors, "Error");
            return;
        }

        Employees.ClearAll().AddRange(resultDtoEmployees.Data.ToArray());

        var resultDto = await _httpClient.PostAsync<List<AreaInfoDto>>("/Api/AreaInfo/ReadAll");
        if (!resultDto.Succeeded)
        {
            await View.ShowError(resultDto.Errors, "Error");
            return;
        }
        AreaInfos.ClearAll().AddRange(resultDto.Data.ToArray());
        // Selects the first area, or null when the list is empty, which MakeCard later rejects in
        // single-area mode.
        SelectedAreaInfo = AreaInfos.FirstOrDefault();

        await GetReplaceNo(ReplaceLastOne);
    }

    [RelayCommand]
    public async Task ReplaceLast()
    {
        // Only switching the option on asks for confirmation; any answer other than Yes switches
        // it back off.
        if (ReplaceLastOne)
        {
            var result = await View.ShowConfirm(L.Text["勾选自动挂失前卡,会使之前发的所有同类型的卡片失效.\r\n在同类型卡片没有丢失的情况下,不要勾选.\r\n您确定要继续吗?"], "Question");
            if (result != System.Windows.Forms.DialogResult.Yes)
                ReplaceLastOne = false;
        }
        // Runs whatever the final state of the option is, so the displayed replace number always
        // matches the checkbox.
        await GetReplaceNo(ReplaceLastOne);
    }

    private async Task<bool> GetReplaceNo(bool isReplaceOld = false)
    {
        // Sends the same card type code 18 that MakeCardRecord stores, together with the replace
        // flag. The server's byte result becomes ReplaceNo.
        var resultDto = await _httpClient.PostJsonAsync<GetReplaceNoDto, byte>("/Api/KeyCardReplaceNo/GetReplaceNo", new GetReplaceNoDto((byte)18, isReplaceOld, null));
        if (!resultDto.Succeeded)
        {
            await View.ShowError(resultDto.Errors, "Error");
            return false;
        }

        ReplaceNo = resultDto.Data;
        return true;
    }

    [RelayCommand]
    public async Task MakeCard()
    {
        Loading loading = null;

        // Every return inside this block, early or late, passes through the finally block. That
        // disposes the loading indicator if one was shown and clears IsMakingCard.
        try
        {
            if (!await HasPower())
                return;

            // The date check runs only when the configuration enables it; a null or false setting
            // skips it.
            if (_systemConfig.CheckDateValid == true && !_readerService.CheckValidDateTime(ExpirationDate))
            {
                await View.ShowError(L.Text["无效的有效期"], "Error");
                return;
            }

            if (_systemConfig.CheckSpecialCardUser == true && SelectedEmployees == null)
            {
                await View.ShowError(L.Text["持卡人不能为空"], "Error");
                return;
            }

            if (await View.ShowConfirm(L.Text["是否确定要制作区域设置卡?"], "Question") != System.Windows.Forms.DialogResult.Yes)
                return;

            loading = View.ShowLoading();

            if (!await _checkRewriterService.PreparedIssue(View))
                return;

            // Asks for the replace number again just before writing, so the card gets the server's
            // current value and not the one fetched at load time.
            if (!await GetReplaceNo(ReplaceLastOne))
                return;

            _clientVar.IsMakingCard = true;

            int cardForbiddenTypes = 0;
            int flags = 0;
            int localAreaInfoAreaCode = 0;
            //根据右边选取的值来指定功能权限
            if (SetAllArea)
            {
                localAreaInfoAreaCode = 0;
                flags += 2097152;  //区域设置卡 -- 全部区域
            }
            else if (SetOneArea)
            {
                if (SelectedAreaInfo == null)
                {
                    await View.ShowError(L.Text["请选择指定区域"], "Error");
                    return;
                }
                localAreaInfoAreaCode = (int)SelectedAreaInfo.AreaCode;
                flags += 524288;   //区域设置卡 -- 指定区域
            }

            var activateTime = DateTime.Now;
            var overTime = ExpirationDate;
            string cardId;
            // A Status of 0 is treated as failure. Choosing Yes repeats the write with unchanged
            // arguments, and any other answer leaves the method through the finally block.
            while (true)
            {
                var result = await _readerService.LS_MakeLockSettingCard(localAreaInfoAreaCode, cardForbiddenTypes, overTime, activateTime, ExpirationDate, 0, "", flags, ReplaceNo);
                if (result.Status == 0)
                {
                    if (await View.ShowConfirm(result.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"]) == System.Windows.Forms.DialogResult.Yes)
                        continue;
                    else
                        return;
                }
                cardId = result.Data;
                break;
            }

            var resLockSetting = await _readerService.LS_GetCardInformation(1720210858);
            if (resLockSetting.Status == 0)
            {
                await View.ShowError(resLockSetting.Message.TranslateErrorX(), "Error");
                return;
            }
            // Replaces the user's chosen date with the date read back from the card, so the
            // record's CheckOutDate matches what the card holds.
            ExpirationDate = resLockSetting.Data.EDateTime.ToDateTime();
            var makeCardRecord = new MakeCardRecord()
            {
                CardCode = cardId,
                CardTypeCode = (byte)18,
                CardType = CardTypeCode.LOCK_SETTING_CARD.ToString(),
                UserID = SelectedEmployees?.EmpID,
                UserName = SelectedEmployees?.EmpName,
                IDCode = SelectedEmployees?.EmpID,
                IDType = IDType.Others.ToString(),
                Operator = _clientVar.UserId,
                AreaList = SetAllArea ? "All" : SelectedAreaInfo?.AreaCode.PadLeft(3, '0'),
                CheckInDate = activateTime,
                CheckOutDate = ExpirationDate,
                ReplaceNo = (byte)ReplaceNo,
                Remark = $"{Remark} ForbidCardType:{cardForbiddenTypes},UnblockingDate:{overTime},CardFlags:{flags},AreaSetView ",
            };
            var resultDtoMakeLiftSetingCard = await _httpClient.PostJsonAsync<MakeCardRecord, int>("/Api/MakeCardRecord/AddMakeAreaSettingCardRecord", makeCardRecord);
            if (!resultDtoMakeLiftSetingCard.Succeeded)
            {
                await View.ShowError(resultDtoMakeLiftSetingCard.Errors, "Error");
                return;
            }
            //区域设置卡制卡成功之后, 应该将ReplaceLastOne 属性设置为  false
            ReplaceLastOne = false;
            await View.ShowInfo(L.Text["制卡成功"], "Information");
        }
        finally
        {
            loading?.Dispose();
            _clientVar.IsMakingCard = false;
        }
    }

    [RelayCommand]
    public void Toggle()
    {
        // Flips whether the replace-last-card option can be changed; it starts disabled.
        ReplaceLastOneIsEnabled = !ReplaceLastOneIsEnabled;
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
