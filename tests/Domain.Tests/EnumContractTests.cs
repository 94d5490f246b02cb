using System.Text.Json;
using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Shared;

namespace Domain.Tests;

/// <summary>
/// The client (ObdaNo.Shared) posts IssueGuestCardDto/NoIssueGuestCardDto with its own names of the issue
/// mode; the server (ObdaNo.Application) switches on its names. The mode goes over JSON as a number, so each
/// client name must arrive as the server name of the same act.
/// </summary>
public class EnumContractTests
{
    // The server's JSON options (ObdaNo.Web Program.cs: property names kept).
    private static readonly JsonSerializerOptions Server = new(JsonSerializerDefaults.Web) { PropertyNamingPolicy = null };

    private static IssueGuestCardMode Issue(IssueGuestCardMode clientMode) =>
        JsonSerializer.Deserialize<IssueGuestCardDto>(
            JsonSerializer.Serialize(new IssueGuestCardDto { IssueGuestCardMode = clientMode }), Server)!.IssueGuestCardMode;

    private static IssueGuestCardMode NoIssue(IssueGuestCardMode clientMode) =>
        JsonSerializer.Deserialize<NoIssueGuestCardDto>(
            JsonSerializer.Serialize(new NoIssueGuestCardDto { IssueGuestCardMode = clientMode }), Server)!.IssueGuestCardMode;

    [Fact]
    public void Client_issue_modes_arrive_as_the_server_mode_of_the_same_act()
    {
        // new card (the DTOs' default "Bill" too): the server makes a new card record
        Assert.Equal(IssueGuestCardMode.IssueGuestCardReNew, Issue(IssueGuestCardMode.IssueGuestCard));
        Assert.Equal(IssueGuestCardMode.IssueGuestCardReNew, Issue(IssueGuestCardMode.MakeCard));
        Assert.Equal(IssueGuestCardMode.IssueGuestCardReNew, Issue(IssueGuestCardMode.Normal));
        Assert.Equal(IssueGuestCardMode.IssueGuestCardReNew, new IssueGuestCardDto().IssueGuestCardMode);
        // renew: change the valid time (the server extends the stay)
        Assert.Equal(IssueGuestCardMode.IssueGuestCardNew, Issue(IssueGuestCardMode.SwitchGuestCard));
        Assert.Equal(IssueGuestCardMode.IssueGuestCardNew, Issue(IssueGuestCardMode.CHANGE_TIME));
        // change room with a card, and without one (NoIssueGuestCard tests NoIssueGuestCardChangeRoom)
        Assert.Equal(IssueGuestCardMode.IssueGuestCardChangeRoom, Issue(IssueGuestCardMode.TransferGuestCard));
        Assert.Equal(IssueGuestCardMode.IssueGuestCardChangeRoom, Issue(IssueGuestCardMode.CHANGE_ROOM));
        Assert.Equal(IssueGuestCardMode.NoIssueGuestCardChangeRoom, NoIssue(IssueGuestCardMode.TransferGuestCard));
        // reissue
        Assert.Equal(IssueGuestCardMode.ReIssue, Issue(IssueGuestCardMode.ReissueGuestCard));
        Assert.Equal(IssueGuestCardMode.ReIssue, Issue(IssueGuestCardMode.REISSUE_CARD));
        // and the four acts stay apart
        Assert.Equal(4, new[] { IssueGuestCardMode.IssueGuestCardNew, IssueGuestCardMode.IssueGuestCardReNew,
            IssueGuestCardMode.IssueGuestCardChangeRoom, IssueGuestCardMode.ReIssue }.Distinct().Count());
    }
}
