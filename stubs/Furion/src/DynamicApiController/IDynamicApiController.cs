// Stand-in for Furion.DynamicApiController: every public class implementing this marker is an MVC controller
// (see AddInjectWithUnifyResult) answering POST /Api/{class name without "Services"/"Service"}/{method name}.
namespace Furion.DynamicApiController;

public interface IDynamicApiController
{
}
