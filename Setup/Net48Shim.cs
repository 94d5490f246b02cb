// What .NET Framework 4.8 lacks and the Setup sources (Setup, Winform.Base.Shared and the linked Infrastructure.Shared files) call:
// the newer .NET members, written as C# 14 extension members so the sources stay as they are.
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace System.Windows.Forms
{
    /// <summary>.NET Core's HighDpiMode; on .NET Framework the DPI mode comes from the manifest.</summary>
    public enum HighDpiMode
    {
        DpiUnaware,
        SystemAware,
        PerMonitor,
        PerMonitorV2,
        DpiUnawareGdiScaled,
    }
}

internal static class Net48Shim
{
    private static readonly ConditionalWeakTable<Control, object?> _dataContexts = new();
    private static readonly ConditionalWeakTable<TextBox, string> _placeholders = new();

    extension(Application)
    {
        /// <summary>Can't be changed at run time on .NET Framework: reports that it was not set.</summary>
        public static bool SetHighDpiMode(HighDpiMode highDpiMode) => false;
    }

    extension(Control control)
    {
        public object? DataContext
        {
            get => _dataContexts.TryGetValue(control, out var value) ? value : null;
            set
            {
                _dataContexts.Remove(control);
                _dataContexts.Add(control, value);
            }
        }

        public T Invoke<T>(Func<T> method) => (T)control.Invoke(method);
    }

    extension(TextBox textBox)
    {
        /// <summary>Kept with the box; .NET Framework's TextBox draws no placeholder.</summary>
        public string PlaceholderText
        {
            get => _placeholders.TryGetValue(textBox, out var value) ? value : string.Empty;
            set
            {
                _placeholders.Remove(textBox);
                _placeholders.Add(textBox, value);
            }
        }
    }

    extension(FolderBrowserDialog dialog)
    {
        public string InitialDirectory
        {
            get => dialog.SelectedPath;
            set => dialog.SelectedPath = value;
        }
    }

    extension(ProcessStartInfo startInfo)
    {
        /// <summary>Each added argument is appended to Arguments, quoted by .NET Core's rules.</summary>
        public Collection<string> ArgumentList => new ArgumentCollection(startInfo);

        /// <summary>.NET Framework writes standard input in Console.InputEncoding; the setting is not kept.</summary>
        public Encoding? StandardInputEncoding
        {
            get => null;
            set { }
        }
    }

    extension(Environment)
    {
        public static int ProcessId => Process.GetCurrentProcess().Id;

        /// <summary>The program's own file (under Mono the host is mono, the program Setup.exe).</summary>
        public static string? ProcessPath => Assembly.GetEntryAssembly()?.Location ?? Process.GetCurrentProcess().MainModule?.FileName;
    }

    extension(nint)
    {
        public static nint Zero => IntPtr.Zero;
    }

    extension(FileAttributes)
    {
        public static FileAttributes None => 0;
    }

    extension(Stream stream)
    {
        public void ReadExactly(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                var read = stream.Read(buffer, offset, count);
                if (read == 0) throw new EndOfStreamException();
                offset += read;
                count -= read;
            }
        }
    }

    extension(Encoding encoding)
    {
        public string GetString(ReadOnlySpan<byte> bytes) => encoding.GetString(bytes.ToArray());
    }

    extension(string s)
    {
        public string[] Split(string separator) => s.Split([separator], StringSplitOptions.None);

        public string Replace(string oldValue, string? newValue, StringComparison comparisonType)
        {
            if (string.IsNullOrEmpty(oldValue)) throw new ArgumentException("String cannot be of zero length.", nameof(oldValue));
            var result = new StringBuilder();
            var start = 0;
            int index;
            while ((index = s.IndexOf(oldValue, start, comparisonType)) >= 0)
            {
                result.Append(s, start, index - start).Append(newValue);
                start = index + oldValue.Length;
            }
            return result.Append(s, start, s.Length - start).ToString();
        }
    }

    private sealed class ArgumentCollection(ProcessStartInfo startInfo) : Collection<string>
    {
        protected override void InsertItem(int index, string item)
        {
            base.InsertItem(index, item);
            var quoted = new StringBuilder();
            if (item.Length > 0 && item.IndexOfAny([' ', '\t', '"']) < 0)
            {
                quoted.Append(item);
            }
            else
            {
                // Backslashes are doubled before a quote (which is escaped) and before the closing quote.
                var backslashes = 0;
                quoted.Append('"');
                foreach (var c in item)
                {
                    if (c == '\\')
                    {
                        backslashes++;
                        continue;
                    }
                    quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes).Append(c);
                    backslashes = 0;
                }
                quoted.Append('\\', backslashes * 2).Append('"');
            }
            startInfo.Arguments = string.IsNullOrEmpty(startInfo.Arguments) ? quoted.ToString() : startInfo.Arguments + " " + quoted;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>What the compiler calls for a range of an array (arr[3..]).</summary>
    internal static class RuntimeHelpers
    {
        public static T[] GetSubArray<T>(T[] array, Range range)
        {
            var (offset, length) = range.GetOffsetAndLength(array.Length);
            var result = new T[length];
            Array.Copy(array, offset, result, 0, length);
            return result;
        }
    }
}
