/*
 * Room states, numbered from 0 in declaration order, VacantClean first.
 */
namespace ObdaNo.Domain.Shared;

public enum RoomStatusEnum
{
    VacantClean,
    Occupy,
    Maintaining,
    VacantDirty,
    Reserved,
    Undefined,
    Other
}
