using System.Runtime.InteropServices;

namespace LockSDK.Api.Models;

/// <summary>
/// Which SYS_PARA_SETTING bytes a parameter card changes (LS_MakeParaSettingCard).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct MASK_T
{
    public byte msk1;
    public byte msk2;
    public byte msk3;
    public byte msk4;
    public byte msk5;
    public byte msk6;
}
