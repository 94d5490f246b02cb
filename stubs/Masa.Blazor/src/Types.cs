// Stand-in for Masa.Blazor's value types: AlertTypes, StringNumber, StringBoolean, the SSR options and the JS
// function names of its cookie helpers (defined in wwwroot/js/masa-blazor.js).
using System.Globalization;

namespace Masa.Blazor;

public enum AlertTypes
{
    None,
    Success,
    Info,
    Warning,
    Error
}

/// <summary>A parameter given as text or as a number.</summary>
public sealed class StringNumber
{
    private readonly string _value;

    private StringNumber(string value) { _value = value; }

    public static implicit operator StringNumber(string value) => new(value);
    public static implicit operator StringNumber(int value) => new(value.ToString(CultureInfo.InvariantCulture));
    public static implicit operator StringNumber(double value) => new(value.ToString(CultureInfo.InvariantCulture));

    public override string ToString() => _value;
}

/// <summary>A parameter given as text or as a bool.</summary>
public sealed class StringBoolean
{
    private readonly string _value;

    private StringBoolean(string value) { _value = value; }

    public static implicit operator StringBoolean(string value) => new(value);
    public static implicit operator StringBoolean(bool value) => new(value ? "true" : "false");

    public override string ToString() => _value;
}

public sealed class SSROptions
{
    public double? Left { get; set; }

    public double? Top { get; set; }
}

public sealed class MasaBlazorOptions
{
    public SSROptions? SSR { get; private set; }

    public void ConfigureSsr(Action<SSROptions> configure)
    {
        SSR ??= new SSROptions();
        configure(SSR);
    }
}

public static class JsInteropConstants
{
    public const string GetCookie = "MasaBlazor.getCookie";

    public const string SetCookie = "MasaBlazor.setCookie";
}
