/*
 * Two grouping modes are declared, with BuildingLayer as zero and Building as one.
 */
namespace ObdaNo.Domain.Shared
{
    public enum ViewRoomGroupByMode
    {
        BuildingLayer = 0,
        Building = 1,
    }
}
