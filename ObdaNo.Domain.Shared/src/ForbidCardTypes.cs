using Domain.Shared;
using Furion.DependencyInjection;

namespace ObdaNo.Domain.Shared;

/// <summary>
///     封门锁/封卡片可选的卡片类型: the card types that open a lock, with the codes and names of
///     <see cref="CardType"/>
/// </summary>
public class ForbidCardTypes(CardType cardType) : ISingleton, IPrivateDependency
{
    public List<SysType> Items =>
    [
        cardType.GUEST_CARD,
        cardType.FLOOR_CARD,
        cardType.BUILDING_CARD,
        cardType.EMERGENT_CARD,
        cardType.CHIEF_CARD,
        cardType.OFFICE_CARD,
        cardType.MANAGE_CARD,
        cardType.STAFF_CARD,
        cardType.BACKUP_CARD
    ];
}
