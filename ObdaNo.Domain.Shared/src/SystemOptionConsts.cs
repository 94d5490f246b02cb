/*
 * Holds two byte option values, each a separate single bit, so they combine with OR without
 * overlapping.
 */
namespace ObdaNo.Domain.Shared;

public class SystemOptionConsts
{
    public const byte OPTION_1 = 0x20;
    public const byte OPTION_2 = 0x10;
}
