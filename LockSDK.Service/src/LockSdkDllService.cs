namespace LockSDK.Service
{
    /// <inheritdoc/>
    public partial class LockSdkDllService : PubFunsDllService
    {

    }

}
