/*
 * Wraps one byte and exposes each of its eight bits as a property. A getter returns 0 or 1, and a
 * setter replaces only its own bit.
 */
namespace LockSDK.Api.Models;

public struct BY
{
    public byte Value;

    public byte b0
    {
        get => (byte)(Value & 1);
        // Setters expect 0 or 1 because the input is shifted without masking. For example, with
        // Value 5, setting b1 = 1 gives 2 | (5 & ~2) = 7, while b1 = 3 would also set bit 2.
        set => Value = (byte)((value << 0) | (Value & ~1));
    }

    public byte b1
    {
        // The bit is isolated and then shifted down, so Value 6 gives (6 & 2) >> 1 = 1.
        get => (byte)((Value & (1 << 1)) >> 1);
        set => Value = (byte)((value << 1) | (Value & ~(1 << 1)));
    }

    public byte b2
    {
        get => (byte)((Value & (1 << 2)) >> 2);
        set => Value = (byte)((value << 2) | (Value & ~(1 << 2)));
    }

    public byte b3
    {
        get => (byte)((Value & (1 << 3)) >> 3);
        set => Value = (byte)((value << 3) | (Value & ~(1 << 3)));
    }

    public byte b4
    {
        get => (byte)((Value & (1 << 4)) >> 4);
        set => Value = (byte)((value << 4) | (Value & ~(1 << 4)));
    }

    public byte b5
    {
        get => (byte)((Value & (1 << 5)) >> 5);
        set => Value = (byte)((value << 5) | (Value & ~(1 << 5)));
    }

    public byte b6
    {
        get => (byte)((Value & (1 << 6)) >> 6);
        set => Value = (byte)((value << 6) | (Value & ~(1 << 6)));
    }

    public byte b7
    {
        get => (byte)((Value & (1 << 7)) >> 7);
        set => Value = (byte)((value << 7) | (Value & ~(1 << 7)));
    }
}
