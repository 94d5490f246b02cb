namespace ObdaNo.Domain.Model.QueryModels.RoomInfo;

/// <summary>
/// Filter for room status lookups. It does not derive from QueryModel, so it carries no shared
/// query fields.
/// </summary>
public class RoomStatusQueryModel
{
    public string SearchText { get; set; }

    /// <summary>
    /// Starts true, so matching is partial unless a caller turns it off.
    /// </summary>
    public bool LikeSearch { get; set; } = true;

    public int RoomInfoId { get; set; }

    /// <summary>
    /// Null means no status code is chosen.
    /// </summary>
    public int? CurrentSelectedRoomStatusCode { get; set; }
}
