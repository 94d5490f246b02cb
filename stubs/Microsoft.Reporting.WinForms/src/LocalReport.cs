// Stand-in for Microsoft.Reporting.WinForms.LocalReport: keeps the parameters declared by the loaded
// definition (RDL XML), the parameter values and the data sources it is given.
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms;

public class LocalReport : IDisposable
{
    private readonly List<string> declaredNames = [];

    /// <summary>Parameter values in the order they were set.</summary>
    internal List<ReportParameter> Parameters { get; } = [];

    public Collection<ReportDataSource> DataSources { get; } = [];

    /// <summary>Reads the definition's declared ReportParameters (their Name attributes); the layout is not used.</summary>
    public void LoadReportDefinition(Stream definition)
    {
        var doc = XDocument.Load(definition);
        declaredNames.Clear();
        declaredNames.AddRange(doc.Descendants()
            .Where(e => e.Name.LocalName == "ReportParameter" && e.Parent?.Name.LocalName == "ReportParameters")
            .Select(e => (string?)e.Attribute("Name"))
            .OfType<string>());
        Parameters.Clear();
    }

    /// <summary>A value for a name that is already set replaces it.</summary>
    public void SetParameters(IEnumerable<ReportParameter> parameters)
    {
        foreach (var p in parameters)
        {
            Parameters.RemoveAll(o => o.Name.Equals(p.Name, StringComparison.OrdinalIgnoreCase));
            Parameters.Add(p);
        }
    }

    /// <summary>The parameters the loaded definition declares, each with its current value (null while unset).</summary>
    public ReportParameterCollection GetParameters() =>
        new(declaredNames.Select(n => new ReportParameter(n,
            Parameters.FirstOrDefault(p => p.Name.Equals(n, StringComparison.OrdinalIgnoreCase))?.Value)).ToList());

    public void Dispose()
    {
        DataSources.Clear();
        Parameters.Clear();
    }
}

/// <summary>Declared report parameters, also looked up by name; a name that is not declared gives null.</summary>
public class ReportParameterCollection(IList<ReportParameter> list) : ReadOnlyCollection<ReportParameter>(list)
{
    public ReportParameter? this[string name] =>
        this.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
}
