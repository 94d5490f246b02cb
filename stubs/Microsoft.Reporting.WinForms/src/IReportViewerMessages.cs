// Stand-in for Microsoft.Reporting.WinForms.IReportViewerMessages: the texts a client hands to the viewer.
// The stand-in draws no toolbar or prompts of its own, so it asks for no texts.
namespace Microsoft.Reporting.WinForms;

public interface IReportViewerMessages
{
}
