// Stand-in for Furion.SpecificationDocument: the login of the API document page.
namespace Furion.SpecificationDocument;

public class SpecificationAuth
{
    public string UserName { get; set; }

    public string Password { get; set; }
}
