using Mapster;

namespace ObdaNo.Domain.Model.Dtos.RoomInfo;

/// <summary>
/// 客房信息转换为客房列表项
/// </summary>
public static class RoomInfosDtoExtension
{
    /// <summary>
    /// RoomInfo -> RoomInfosDto (compact names through AdaptMember)
    /// </summary>
    public static RoomInfosDto MapToRoomInfoDto(this Entities.RoomInfo roomInfo) => roomInfo.Adapt<RoomInfosDto>();
}
