namespace Infrastructure.Shared.Models
{
    /// <summary>
    /// Result.Status 的取值
    /// </summary>
    public static class WpfResultStatus
    {
        public const int Success = ResultStatus.Success;
        public const int Error = ResultStatus.Fail;
    }
}
