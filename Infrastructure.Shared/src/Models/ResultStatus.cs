namespace Infrastructure.Shared.Models
{
    /// <summary>
    /// Result.Status 的取值
    /// </summary>
    public static class ResultStatus
    {
        public const int Success = 1;
        public const int Fail = 0;
        public const int Error = Fail;
        public const int Failure = Fail;
    }

    /// <summary>
    /// Result.Status 的取值
    /// </summary>
    public static class ResultStatusCode
    {
        public const int Success = ResultStatus.Success;
        public const int Error = ResultStatus.Fail;
    }
}

namespace Infrastructure.Shared.Models.Enumerations
{
    /// <summary>
    /// Result.Status 的取值
    /// </summary>
    public static class Status
    {
        public const int Success = ResultStatus.Success;
        public const int Error = ResultStatus.Fail;
        public const int Ok = Success;
    }
}
