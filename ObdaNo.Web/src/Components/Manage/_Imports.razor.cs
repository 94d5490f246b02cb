/*
 * Declares an _Imports type whose protected Execute method has an empty body.
 */
namespace ObdaNo.Web.Components.Manage;

public class _Imports
{
    protected void Execute()
    {
    }
}
