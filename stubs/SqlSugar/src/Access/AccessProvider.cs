// Stand-in for the SqlSugar.Access package: the server only names this type to register the Access
// provider. Access (Jet OLE DB) cannot run on this machine: a client with DbType.Access fails on first use.
namespace SqlSugar.Access;

public class AccessProvider
{
}
