// Stand-in for Microsoft.Reporting.WinForms.ReportParameter: a named parameter value handed to a report.
namespace Microsoft.Reporting.WinForms;

public class ReportParameter(string name, string? value)
{
    public string Name { get; } = name;
    public string? Value { get; } = value;
}
