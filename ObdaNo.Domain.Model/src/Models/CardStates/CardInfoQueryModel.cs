/*
 * Card list query filters with a nullable State; the lost-card subclass adds card type, holder,
 * room, lost card number and a guest-card flag.
 */
using Domain.Model;

namespace ObdaNo.Domain.Model.Models.CardStates;

public class CardInfoQueryModel : QueryModel
{
    public int? State { get; set; }
}

public class LostCardInfoQueryModel : CardInfoQueryModel
{
    public int? CardTypeCode { get; set; }

    public string KeyCardHolder { get; set; }

    public string RoomName { get; set; }

    /// <summary>
    /// A plain bool, so it is false unless a caller sets it.
    /// </summary>
    public bool CanLostGuestCard { get; set; }

    public string LostCardNo { get; set; }
}
