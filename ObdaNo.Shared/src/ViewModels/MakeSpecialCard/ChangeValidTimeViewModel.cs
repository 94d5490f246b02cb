/*
 * Reissues a special card with a new end date. Loaded fetches the stored card record by CardCode,
 * fills the display fields and proposes an end date 365 days after the current one. OkAsync then
 * picks one reissue routine by CardTypeCode. Each routine checks the user's permission, the card
 * data held in clientVar and, when the system config asks for it, the new date, then writes the
 * card through readerService in a retry loop. After a successful write it reads the card back to
 * get the end date actually stored, posts a make-card record to the server and reports the
 * outcome. Loaded must finish before OK is used, because the routines read DbCardInfo and
 * _systemConfig, which Loaded sets.
 */
using System.Net.Http;
using System.Windows;
using System.Windows.Forms;
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Domain.Model.Dtos.CardStates;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using LockSDK.Service;
using WinWpf.Shared.ViewModels.Base;
using WinWpf.Shared.Controls;
using WinWpf.Shared.Extensions;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.MakeSpecialCard;

public partial class ChangeValidTimeViewModel(
    HttpClient httpClient,
    SysPowerServices sysPowerServices,
    SystemConfigService systemConfigService,
    ReaderService readerService,
    CheckRewriterService checkRewriterService,
    CardType cardTypes,
    ObdaNo.Domain.Shared.ClientVar clientVar)
    : ViewModelBase
{
    /// <summary>
    /// Code of the card being changed. Loaded appends it to the lookup URL and OkAsync compares it
    /// with clientVar.CurrCardCode, so it has to be set before the view loads.
    /// </summary>
    public string CardCode { get; set; }
    /// <summary>
    /// Chooses the reissue branch in OkAsync and the display name in Loaded. It must equal
    /// clientVar.CurrCardTypeCode when OK is pressed.
    /// </summary>
    public int? CardTypeCode { get; set; }

    /// <summary>
    /// Display name of the type, filled in Loaded from cardTypes, with the numeric code as text
    /// when no name is found.
    /// </summary>
    [ObservableProperty] private string cardType;
    [ObservableProperty] private string userName;
    /// <summary>
    /// End date the card had before the change. NewEDateTime starts from it in Loaded.
    /// </summary>
    [ObservableProperty] private DateTime oldEDateTime;
    /// <summary>
    /// End date to write. It defaults to OldEDateTime plus 365 days, and after a successful write
    /// it is replaced by the date read back from the card.
    /// </summary>
    [ObservableProperty] private DateTime newEDateTime;

    /// <summary>
    /// Asks sysPowerServices whether the current user holds the function with the given ID. A
    /// failed result becomes false and, unless showError is false, its errors are shown first.
    /// Every reissue routine calls this first and stops on false.
    /// </summary>
    private async Task<bool> HasPower(int funcID, bool showError = true)
    {
        var res1 = await sysPowerServices.GetPower(funcID);
        if (res1.Succeeded)
        {
            return true;
        }

        if (showError)
            await View.ShowError(res1.Errors, "Error");

        return false;
    }

    /// <summary>
    /// Server copy of the card, set in Loaded. The reissue routines take UserID and UserName for
    /// the make-card record from it.
    /// </summary>
    public CardInfoDto DbCardInfo { get; set; }

    /// <summary>
    /// A failed fetch or an empty result shows an error and closes the view. The display fields and
    /// the config load are only reached for a found card.
    /// </summary>
    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        // The card code is concatenated straight into the path, and the call is a POST with no
        // body.
        var res1 = await httpClient.PostAsync<CardInfoDto>("/Api/CardState/GetCardInfoByCardCode/" + CardCode);
        if (!res1.Succeeded)
        {
            await View.ShowError(res1.Errors, "Error");
            View.Close();
            return;
        }

        DbCardInfo = res1.Data;
        if (DbCardInfo.IsNull())
        {
            await View.ShowError(L.Text["卡片信息为空"], "Error");
            View.Close();
            return;
        }

        // Looks up the type name by code. With no matching item the code itself is shown, so type
        // 20 without an entry displays "20".
        var CardTypeName = cardTypes.Items.FirstOrDefault(c => c.TypeCode == CardTypeCode)?.TypeName;
        CardType = CardTypeName ?? CardTypeCode.ToString();
        UserName = DbCardInfo.UserName;

        // Prefers the end date in the card data held by clientVar and falls back to the stored
        // check-out date. Nullable .Value on the fallback throws if the server record has no
        // check-out date.
        if (clientVar.CurrCardInfo.HasValue)
            OldEDateTime = clientVar.CurrCardInfo.Value.EDateTime.ToDateTime();
        else
            OldEDateTime = DbCardInfo.CheckOutDate.Value;
        // Default proposal is the same time of day 365 days later. The user can change it before
        // pressing OK.
        NewEDateTime = OldEDateTime.AddDays(365);

        // Loaded last, after every check has passed. The reissue routines read CheckDateValid from
        // this config, so they rely on Loaded having reached this point.
        _systemConfig = await systemConfigService.GetConfigAsync();
    }

    private SystemConfig _systemConfig;

    /// <summary>
    /// Generated as OkCommand. The loading indicator stays up until the method returns, including
    /// while retry prompts and result messages are shown.
    /// </summary>
    [RelayCommand]
    private async Task OkAsync()
    {
        using var loading = View.ShowLoading( "Loading");
        
        // Compares the card currently held in clientVar with the one the view was opened for. On a
        // mismatch the method returns before the close below, leaving the view open.
        if (clientVar.CurrCardCode != CardCode || clientVar.CurrCardTypeCode != CardTypeCode)
        {
            await View.ShowError(L.Text["卡片不对"], "Error");
            return;
        }

        // Type codes 2, 3, 5, 20 and 14 each run a routine. Code 4 and any unlisted code run
        // nothing and fall through to closing the view.
        switch (CardTypeCode)
        {
            case 4:
                break;
            case 2:
                await ReIssueFloorCard();
                break;
            case 3:
                await ReIssueBuildingCard();
                break;
            case 5:
                await ReIssueChiefCard();
                break;
            case 20:
                await ReIssueElevatorCard();
                break;
            case 14:
                await ReIssueCheckOutCard();
                break;
        }

        // Reached after every branch, whether its routine succeeded or not. Each routine shows its
        // own errors before returning here.
        View.Close();
    }

    /// <summary>
    /// Rewrites a floor card. It keeps the building, the extended floor list, the three time
    /// windows, two flag bits and the replace number, and sets the validity span from now to
    /// NewEDateTime.
    /// </summary>
    async Task ReIssueFloorCard()
    {
        if ((await HasPower(SysFunctionsConsts.楼层卡)).IsFalse())
            return;

        if (clientVar.CurrCardInfo is null)
        {
            await View.ShowError(L.Text["卡片信息为空"], "Error");
            return;
        }

        var buildingList = clientVar.CurrCardInfo.Value.BuildingList;
        var floorListExtended = clientVar.CurrCardInfo.Value.FloorListExtended;
        // NewEDateTime goes to readerService for validation only when the system config enables
        // date checking. Otherwise any date is accepted.
        if (_systemConfig.CheckDateValid == true && readerService.CheckValidDateTime(NewEDateTime) == false)
        {
            await View.ShowError(L.Text["无效的有效期"], "Error");
            return;
        }

        // The three daily time windows are copied so the new card keeps them. The record later
        // stores each one as a "start-end" string.
        var StartTime1 = clientVar.CurrCardInfo.Value.StartTime1;
        var EndTime1 = clientVar.CurrCardInfo.Value.EndTime1;
        var StartTime2 = clientVar.CurrCardInfo.Value.StartTime2;
        var EndTime2 = clientVar.CurrCardInfo.Value.EndTime2;
        var StartTime3 = clientVar.CurrCardInfo.Value.StartTime3;
        var EndTime3 = clientVar.CurrCardInfo.Value.EndTime3;

        // PreparedIssue runs before IsMakingCard is set. A false result ends the routine without
        // writing the card.
        if (await checkRewriterService.PreparedIssue(view: View) == false)
            return;

        // Bit 0x01 of the card flags becomes CanOpenDBLock and bit 0x02 becomes ChanelMode. For
        // flags 3 both are true; for flags 2 only ChanelMode is.
        var CanOpenDBLock = (clientVar.CurrCardInfo.Value.iCardFlags & 0x01) == 0x01;
        var ChanelMode = (clientVar.CurrCardInfo.Value.iCardFlags & 0x02) == 0x02;
        var ReplaceNo = clientVar.CurrCardInfo.Value.ReplaceNo;
        // Set just before the try, so the finally block clears it on every later exit, including a
        // declined retry and a server error.
        clientVar.IsMakingCard = true;

        try
        {
            // Rebuilds the write flags from the two bits read above, with fixed values for the
            // other three arguments.
            var MakeCardFlags1 = readerService.GetMakeCardFlagsValue(CanOpenDBLock,
                ChanelMode, false, false, true);
            // Captured once, so the card and the record carry the same start time even across
            // several retries.
            var CheckIn = DateTime.Now;
            Result<string> ret;
            do
            {
                ret = await readerService.LS_MakeFloorCard(
                    buildingList.ToInt(),
                    floorListExtended,
                    StartTime1,
                    EndTime1,
                    StartTime2,
                    EndTime2,
                    StartTime3,
                    EndTime3,
                    CheckIn.ToString("yyyy-MM-dd HH:mm:ss"),
                    NewEDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                    (int)MakeCardFlags1,
                    ReplaceNo);
                // Status 0 means the write failed. The translated message is shown with a retry
                // prompt, and any answer but Yes returns. A nonzero status leaves the loop with
                // the new card code in Data.
                if (ret.Status == 0 &&
                    (await View.ShowConfirm(ret.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"])) != DialogResult.Yes)
                    return;
            } while (ret.Status == 0);

            var cardCode = ret.Data;
            // Reads the card back so the record stores the end date the card actually holds. If
            // the read fails, the routine returns without posting a record.
            if (await RefreshNewValidTime() == false)
                return;

            //同步到数据库
            var makeCardRecord = new MakeCardRecord
            {
                CardCode = cardCode,
                CardTypeCode = 2,
                CardType = "FLOOR_CARD",
                UserID = DbCardInfo.UserID,
                UserName = DbCardInfo.UserName,
                IDCode = DbCardInfo.UserID,
                IDType = "Others",
                Operator = clientVar.UserId,
                ChanelMode = ChanelMode,
                CanOpenDBLock = CanOpenDBLock,
                ReplaceNo = (byte)ReplaceNo,
                CheckInDate = CheckIn,
                CheckOutDate = NewEDateTime,
                BuildingCode = buildingList,
                LayerList = floorListExtended,
                TimeSection1 = $"{StartTime1}-{EndTime1}",
                TimeSection2 = $"{StartTime2}-{EndTime2}",
                TimeSection3 = $"{StartTime3}-{EndTime3}",

                Remark = nameof(ReIssueFloorCard)
            };

            // Only the success flag of the server's int result is used. On failure the errors are
            // shown instead of the success message.
            var resultDto = await httpClient.PostJsonAsync<MakeCardRecord, int>(
                "/Api/MakeCardRecord/AddMakeLayerCardRecord",
                makeCardRecord);
            if (resultDto.Succeeded == false)
            {
                await View.ShowError(resultDto.Errors, "Error");
                return;
            }

            await View.ShowInfo(L.Text["制卡成功"], "Information");
        }
        finally
        {
            clientVar.IsMakingCard = false;
        }
    }

    /// <summary>
    /// Rewrites a building card with the same building list, flag bits and replace number. Unlike
    /// the floor card, it passes DateTime values rather than formatted strings, and its record has
    /// no floor list or time sections.
    /// </summary>
    async Task ReIssueBuildingCard()
    {
        if ((await HasPower(SysFunctionsConsts.楼栋卡)).IsFalse())
            return;
        if (clientVar.CurrCardInfo is null)
        {
            await View.ShowError(L.Text["卡片信息为空"], "Error");
            return;
        }

        if (_systemConfig.CheckDateValid == true && readerService.CheckValidDateTime(NewEDateTime) == false)
        {
            await View.ShowError(L.Text["无效的有效期"], "Error");
            return;
        }

        if (await checkRewriterService.PreparedIssue(view: View) == false)
            return;

        var CanOpenDBLock = (clientVar.CurrCardInfo.Value.iCardFlags & 0x01) == 0x01;
        var ChanelMode = (clientVar.CurrCardInfo.Value.iCardFlags & 0x02) == 0x02;
        // ReplaceNo is cast to byte for the record, which keeps only its low 8 bits; for example,
        // 257 becomes 1.
        var ReplaceNo = clientVar.CurrCardInfo.Value.ReplaceNo;
        var buildingList = clientVar.CurrCardInfo.Value.BuildingList;
        clientVar.IsMakingCard = true;

        try
        {
            var MakeCardFlags1 = readerService.GetMakeCardFlagsValue(CanOpenDBLock,
                ChanelMode, false, false, true);

            var CheckIn = DateTime.Now;
            Result<string> ret;
            do
            {
                // The building list is passed as read, without the ToInt conversion the floor and
                // elevator writes apply.
                ret = await readerService.LS_MakeBuildingCard(
                    buildingList: buildingList,
                    sDateTime: CheckIn,
                    eDateTime: NewEDateTime,
                    flags: (int)MakeCardFlags1,
                    iReplaceNo: ReplaceNo);
                if (ret.Status == 0 &&
                    (await View.ShowConfirm(ret.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"])) !=
                    DialogResult.Yes)
                    return;
            } while (ret.Status == 0);

            var cardCode = ret.Data;
            if (await RefreshNewValidTime() == false)
                return;

            var makeCardRecord = new MakeCardRecord
            {
                CardCode = cardCode,
                CardTypeCode = 3,
                CardType = "BUILDING_CARD",
                UserID = DbCardInfo.UserID,
                UserName = DbCardInfo.UserName,
                IDCode = DbCardInfo.UserID,
                IDType = "Others",
                Operator = clientVar.UserId,
                ChanelMode = ChanelMode,
                CanOpenDBLock = CanOpenDBLock,
                ReplaceNo = (byte)ReplaceNo,
                CheckInDate = CheckIn,
                CheckOutDate = NewEDateTime,
                BuildingCode = buildingList,
                Remark = nameof(ReIssueBuildingCard)
            };

            // Building cards are recorded through their own endpoint, with the building list but
            // without time sections.
            var resultDto = await httpClient.PostJsonAsync<MakeCardRecord, int>(
                "/Api/MakeCardRecord/AddMakeBuildingCardRecord", makeCardRecord);
            if (resultDto.Succeeded == false)
            {
                await View.ShowError(resultDto.Errors, "Error");
                return;
            }

            await View.ShowInfo(L.Text["制卡成功"], "Information");
        }
        finally
        {
            clientVar.IsMakingCard = false;
        }
    }

    /// <summary>
    /// Rewrites a chief card. Only the dates, the rebuilt flags and the replace number are written,
    /// so its record carries no building, floor or time fields.
    /// </summary>
    async Task ReIssueChiefCard()
    {
        if ((await HasPower(SysFunctionsConsts.总卡)).IsFalse())
            return;
        if (clientVar.CurrCardInfo is null)
        {
            await View.ShowError(L.Text["卡片信息为空"], "Error");
            return;
        }

        if (_systemConfig.CheckDateValid == true && readerService.CheckValidDateTime(NewEDateTime) == false)
        {
            await View.ShowError(L.Text["无效的有效期"], "Error");
            return;
        }

        if (await checkRewriterService.PreparedIssue(view: View) == false)
            return;


        var CanOpenDBLock = (clientVar.CurrCardInfo.Value.iCardFlags & 0x01) == 0x01;
        var ChanelMode = (clientVar.CurrCardInfo.Value.iCardFlags & 0x02) == 0x02;
        var ReplaceNo = clientVar.CurrCardInfo.Value.ReplaceNo;
        clientVar.IsMakingCard = true;
        try
        {
            var MakeCardFlags1 = readerService.GetMakeCardFlagsValue(CanOpenDBLock,
                ChanelMode, false, false, true);
            var CheckIn = DateTime.Now;
            Result<string> ret;
            do
            {
                // No building or floor arguments exist for this write; the validity span and flags
                // are the only card content taken from the screen and clientVar.
                ret = await readerService.LS_MakeChiefCard(
                    sDateTime: CheckIn,
                    eDateTime: NewEDateTime,
                    flags: (int)MakeCardFlags1,
                    iReplaceNo: ReplaceNo);
                if (ret.Status == 0 &&
                    (await View.ShowConfirm(ret.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"])) !=
                    DialogResult.Yes)
                    return;
            } while (ret.Status == 0);

            var cardCode = ret.Data;
            if (await RefreshNewValidTime() == false)
                return;


            var makeCardRecord = new MakeCardRecord
            {
                CardCode = cardCode,
                CardTypeCode = 5,
                CardType = "CHIEF_CARD",
                UserID = DbCardInfo.UserID,
                UserName = DbCardInfo.UserName,
                IDCode = DbCardInfo.UserID,
                IDType = "Others",
                Operator = clientVar.UserId,
                ChanelMode = ChanelMode,
                CanOpenDBLock = CanOpenDBLock,
                ReplaceNo = (byte)ReplaceNo,
                CheckInDate = CheckIn,
                CheckOutDate = NewEDateTime,
                Remark = nameof(ReIssueChiefCard)
            };

            var resultDto = await httpClient.PostJsonAsync<MakeCardRecord, int>(
                "/Api/MakeCardRecord/AddMakeMasterCardRecord", makeCardRecord);
            if (resultDto.Succeeded == false)
            {
                await View.ShowError(resultDto.Errors, "Error");
                return;
            }

            await View.ShowInfo(L.Text["制卡成功"], "Information");
        }
        finally
        {
            clientVar.IsMakingCard = false;
        }
    }

    /// <summary>
    /// Rewrites an elevator card, keeping its building, floor and area lists and its three time
    /// windows.
    /// </summary>
    async Task ReIssueElevatorCard()
    {
        if ((await HasPower(SysFunctionsConsts.电梯卡)).IsFalse())
            return;
        if (clientVar.CurrCardInfo is null)
        {
            await View.ShowError(L.Text["卡片信息为空"], "Error");
            return;
        }

        if (_systemConfig.CheckDateValid == true && readerService.CheckValidDateTime(NewEDateTime) == false)
        {
            await View.ShowError(L.Text["无效的有效期"], "Error");
            return;
        }

        var buildingList = clientVar.CurrCardInfo.Value.BuildingList;
        var floorList = clientVar.CurrCardInfo.Value.FloorList;
        var cAreaList = clientVar.CurrCardInfo.Value.cAreaList;
        var StartTime1 = clientVar.CurrCardInfo.Value.StartTime1;
        var EndTime1 = clientVar.CurrCardInfo.Value.EndTime1;
        var StartTime2 = clientVar.CurrCardInfo.Value.StartTime2;
        var EndTime2 = clientVar.CurrCardInfo.Value.EndTime2;
        var StartTime3 = clientVar.CurrCardInfo.Value.StartTime3;
        var EndTime3 = clientVar.CurrCardInfo.Value.EndTime3;
        // The lists and windows above are copied before PreparedIssue runs and before IsMakingCard
        // is set.
        if (await checkRewriterService.PreparedIssue(view: View) == false)
            return;

        clientVar.IsMakingCard = true;
        // Here the original flags go to the reader unchanged instead of being rebuilt, and the two
        // booleans come from bits 128 and 64 rather than 0x01 and 0x02. For flags 192 both are
        // true.
        var iCardFlags = clientVar.CurrCardInfo.Value.iCardFlags;
        var CanOpenDBLock = (iCardFlags & 128) == 128;
        var ChanelMode = (iCardFlags & 64) == 64;
        var ReplaceNo = clientVar.CurrCardInfo.Value.ReplaceNo;
        try
        {
            var checkInDate = DateTime.Now;
            Result<string> ret;
            do
            {
                // Both dates are passed as "yyyy-MM-dd HH:mm:ss" strings, the same format the
                // floor write uses.
                ret = await readerService.LS_MakeElevatorCard(
                    building: buildingList.ToInt(),
                    floorList: floorList,
                    areaList: cAreaList,
                    sDateTime: checkInDate.ToString("yyyy-MM-dd HH:mm:ss"),
                    eDateTime: NewEDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                    cSTime1: StartTime1,
                    cETime1: EndTime1,
                    cSTime2: StartTime2,
                    cETime2: EndTime2,
                    cSTime3: StartTime3,
                    cETime3: EndTime3,
                    iFlags: iCardFlags,
                    iReplaceNo: ReplaceNo);
                if (ret.Status == 0 &&
                    (await View.ShowConfirm(ret.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"])) !=
                    DialogResult.Yes)
                    return;
            } while (ret.Status == 0);

            // The record stores "All" for the building when bit 128 is set and "All" for the
            // floors when bit 64 is set; otherwise it stores the card's own lists. For flags 64,
            // the building list is kept and the floors become "All".
            var cardCode = ret.Data;

            if (await RefreshNewValidTime() == false)
                return;

            //同步到数据库
            var makeCardRecord = new MakeCardRecord
            {
                CardCode = cardCode,
                CardTypeCode = 20,
                CardType = "ELEVATOR_CARD",
                UserID = DbCardInfo.UserID,
                UserName = DbCardInfo.UserName,
                IDCode = DbCardInfo.UserID,
                IDType = "Others",
                Operator = clientVar.UserId,
                CheckInDate = checkInDate,
                CheckOutDate = NewEDateTime,
                BuildingCode = !CanOpenDBLock ? buildingList : "All",
                LayerList = !ChanelMode ? floorList : "All",
                AreaList = cAreaList,
                TimeSection1 = $"{StartTime1}-{EndTime1}",
                TimeSection2 = $"{StartTime2}-{EndTime2}",
                TimeSection3 = $"{StartTime3}-{EndTime3}",
                ReplaceNo = (byte)ReplaceNo,
                Remark = nameof(ReIssueElevatorCard)
            };

            var resultDto = await httpClient.PostJsonAsync<MakeCardRecord, int>(
                "/Api/MakeCardRecord/AddMakeElevatorCardRecord",
                makeCardRecord);
            if (resultDto.Succeeded == false)
            {
                await View.ShowError(resultDto.Errors, "Error");
                return;
            }

            await View.ShowInfo(L.Text["制卡成功"], "Information");
        }
        finally
        {
            clientVar.IsMakingCard = false;
        }
    }

    /// <summary>
    /// Rewrites a check-out card with its building and floor list. It passes the original flags
    /// unchanged and DateTime.MinValue as the stop time.
    /// </summary>
    async Task ReIssueCheckOutCard()
    {
        if ((await HasPower(SysFunctionsConsts.退房卡)).IsFalse())
            return;
        if (clientVar.CurrCardInfo is null)
        {
            await View.ShowError(L.Text["卡片信息为空"], "Error");
            return;
        }

        if (_systemConfig.CheckDateValid == true && readerService.CheckValidDateTime(NewEDateTime) == false)
        {
            await View.ShowError(L.Text["无效的有效期"], "Error");
            return;
        }

        var buildingList = clientVar.CurrCardInfo.Value.BuildingList;
        var floorList = clientVar.CurrCardInfo.Value.FloorList;
        if (await checkRewriterService.PreparedIssue(view: View) == false)
            return;

        clientVar.IsMakingCard = true;
        var iCardFlags = clientVar.CurrCardInfo.Value.iCardFlags;
        var CanOpenDBLock = (iCardFlags & 128) == 128;
        // Same bit positions as the elevator card, 128 and 64, rather than the 0x01 and 0x02 used
        // by the floor, building and chief cards.
        var ChanelMode = (iCardFlags & 64) == 64;
        var ReplaceNo = clientVar.CurrCardInfo.Value.ReplaceNo;
        try
        {
            var checkInDate = DateTime.Now;
            Result<string> ret;
            do
            {
                // Building is converted with ToInt. The dates go in as DateTime values, unlike the
                // elevator write.
                ret = await readerService.LS_MakeCheckoutCard(building: buildingList.ToInt(),
                    floorList: floorList, sDateTime: checkInDate, eDateTime: NewEDateTime,
                    cStopTime: DateTime.MinValue,
                    iFlags: iCardFlags, iReplaceNo: ReplaceNo);
                if (ret.Status == 0 &&
                    (await View.ShowConfirm(ret.Message.TranslateErrorX(), L.Text["制卡失败,是否重试?"])) !=
                    DialogResult.Yes)
                    return;
            } while (ret.Status == 0);

            // As with elevator cards, bits 128 and 64 switch building and floors to "All" in the
            // record. TimeSection1 holds the raw flags as text, so flags 64 gives "64".
            var cardCode = ret.Data;
            if (await RefreshNewValidTime() == false)
                return;

            //同步到数据库
            var makeCardRecord = new MakeCardRecord
            {
                CardCode = cardCode,
                CardTypeCode = 14,
                CardType = "CHECKOUT_CARD",
                UserID = DbCardInfo.UserID,
                UserName = DbCardInfo.UserName,
                IDCode = DbCardInfo.UserID,
                IDType = "Others",
                Operator = clientVar.UserId,
                CheckInDate = checkInDate,
                CheckOutDate = NewEDateTime,
                BuildingCode = !CanOpenDBLock ? buildingList : "All",
                LayerList = !ChanelMode ? floorList : "All",
                TimeSection1 = $"{iCardFlags}",
                ReplaceNo = (byte)ReplaceNo,
                Remark = nameof(ReIssueCheckOutCard)
            };

            var resultDto = await httpClient.PostJsonAsync<MakeCardRecord, int>(
                "/Api/MakeCardRecord/AddMakeCheckoutCardRecord",
                makeCardRecord);
            if (resultDto.Succeeded == false)
            {
                await View.ShowError(resultDto.Errors, "Error");
                return;
            }

            await View.ShowInfo(L.Text["制卡成功"], "Information");
        }
        finally
        {
            clientVar.IsMakingCard = false;
        }
    }

    /// <summary>
    /// Reads the card that was just written and copies its end date into NewEDateTime. Each reissue
    /// routine calls it after a successful write and skips the record post when it returns false.
    /// </summary>
    private async Task<bool> RefreshNewValidTime()
    {
        //重新读取更新过后的有效期
        var resCard = await readerService.LS_GetCardInformation(1720210858);
        // Status 0 is the reader's failure value here, as in the write loops. The translated
        // message is shown and false is returned.
        if (resCard.Status == 0)
        {
            await View.ShowError(resCard.Message.TranslateErrorX(), "Error");
            return false;
        }

        // Replaces the requested date with the one read from the card, so both the record and the
        // screen show the stored value.
        NewEDateTime = resCard.Data.EDateTime.ToDateTime();
        return true;
    }
}
