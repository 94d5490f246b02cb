/*
 * Update-check modes in which Normal, client and Silent are aliases for Manu, Auto and AutoSilent.
 */
namespace Application
{
    public enum CheckUpdateMode
    {
        Manu = 0,
        Auto = 1,
        AutoSilent = 2,
        Normal = Manu,
        client = Auto,
        Silent = AutoSilent
    }
}
