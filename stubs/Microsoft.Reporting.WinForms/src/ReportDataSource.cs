// Stand-in for Microsoft.Reporting.WinForms.ReportDataSource: the rows a report shows, under the name of its data set.
using System.Collections;

namespace Microsoft.Reporting.WinForms;

public class ReportDataSource(string name, IEnumerable value)
{
    public string Name { get; } = name;
    public IEnumerable Value { get; } = value;
}
