namespace Infrastructure.Shared.Services
{
    /// <summary>
    /// Result.Status 的取值
    /// </summary>
    public static class StatusCodes
    {
        public const int Success = Models.ResultStatus.Success;
        public const int Error = Models.ResultStatus.Fail;
    }
}
