using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;
using LockSDK.Api.Apis;
using LockSDK.Service;

namespace LockSdk.Tests;

/// <summary>
/// The client's card jobs through LockSDK.Service's services, against the card-encoder stand-in (stubs/LockSDK).
/// </summary>
public class EncoderTests
{
    private readonly ReaderService _reader = new();

    [Fact]
    public async Task GuestCard_IsWritten_ReadBack_AndCancelled()
    {
        var connect = await _reader.ConnetReader(5);
        Assert.Equal(ERROR_TYPE.MI_OK.ToInt(), connect.Status);
        Assert.Equal(ReaderType.RF900G, connect.Data.readerType);

        var from = new DateTime(2026, 12, 14, 12, 0, 0);
        var to = from.AddDays(2);
        var write = await _reader.LS_MakeGuestCard("001.002.00003", "1", from, to, 0);
        Assert.Equal(1, write.Status);
        Assert.Equal(8, write.Data.Length);

        var card = (await _reader.LS_GetCardInformation()).Data;
        Assert.Equal((int)CardTypeEnum.宾客卡, card.CardType);
        Assert.Equal(write.Data, card.CardNo);
        Assert.Equal("001.002.00003", card.RoomList);
        Assert.Equal(from, DateTime.Parse(card.SDateTime));
        Assert.Equal(to, DateTime.Parse(card.EDateTime));

        Assert.Equal(1, (await _reader.LS_CancelCard()).Status);
        var blank = (await _reader.LS_GetCardInformation()).Data;
        Assert.Equal((int)EnumCardType.房卡, blank.CardType);
        Assert.Equal("", blank.RoomList ?? "");
        Assert.True(blank.iRefreshCnt > card.iRefreshCnt);
    }

    [Fact]
    public async Task RegistrationCheck_Refuses()
    {
        await _reader.ConnetReader(5);
        var check = await _reader.LSN_CheckRegister(0);
        Assert.Equal(0, check.Status);
        Assert.Equal(ERROR_TYPE.ERR_AUTH_EXPIRED_LOCAL.ToInt(), check.ErrorCode);
        Assert.Equal(0, check.Data.remainingDays);
        Assert.EndsWith($"|{ERROR_TYPE.ERR_AUTH_EXPIRED_LOCAL.ToInt()}|{ERROR_TYPE.ERR_AUTH_EXPIRED_LOCAL.GetDescription()}", check.Message);
    }

    [Fact]
    public async Task ServerPassword_IsDecodedByClient()
    {
        var stored = PubFuns.EncStringNew("Admin#2026");
        Assert.NotEqual("Admin#2026", stored);
        Assert.Equal("Admin#2026", (await new PubFunsDllService().DecStringNew(stored)).Data);
    }
}
