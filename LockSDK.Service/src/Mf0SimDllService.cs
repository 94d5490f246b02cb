/*
 * Runs the native SIM interface configuration call on the thread pool and turns any return code
 * other than MI_OK into a failed Result, using the inherited GetErr for the message.
 */
using LockSDK.Api.Apis;
using LockSDK.Api.Models;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;

namespace LockSDK.Service
{
    public class Mf0SimDllService : PubFunsDllService
    {
        public async Task<Result<bool>> SIM_ConfigInterface(int iInterface)
        {
            int nResult = await Task.Run(() => Mf0SimDllApi.SIM_ConfigInterface(iInterface));
            if (nResult != ERROR_TYPE.MI_OK.ToInt())
            {
                return Result<bool>.Fail(GetErr("SIM_ConfigInterface", nResult), false, nResult);
            }
            return Result<bool>.Success(true);
        }
    }
}
