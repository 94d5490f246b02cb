/*
 * Wraps a nullable bool that converts implicitly to and from bool? and becomes null when disposed.
 */
namespace ObdaNo.Domain.Shared;

public struct DisposableBool(bool? val) : IDisposable
{
    private bool? _val = val;

    public static implicit operator bool?(DisposableBool d)
    {
        return d._val;
    }

    public static implicit operator DisposableBool(bool? b)
    {
        return new DisposableBool(b);
    }

    public void Dispose()
    {
        // Clears only this struct copy; copies taken earlier keep their value.
        _val = null;
    }
}
