namespace Infrastructure.Shared.Models
{
    /// <summary>
    /// 操作结果（Status：1 成功，0 失败）
    /// </summary>
    public class Result
    {
        /// <summary>
        /// 数据
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// 状态：1 成功，0 失败
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 错误码
        /// </summary>
        public int? ErrorCode { get; set; }

        /// <summary>
        /// 产生结果的方法名
        /// </summary>
        public string Method { get; set; }

        public static Result Success(object data, string msg = "", string method = null, int? errorCode = null)
        {
            return new Result { Status = ResultStatus.Success, Data = data, Message = msg, Method = method, ErrorCode = errorCode };
        }

        public static Result Fail(string msg, object data = null, int? errorCode = null, string method = null)
        {
            return new Result { Status = ResultStatus.Fail, Data = data, Message = msg, Method = method, ErrorCode = errorCode };
        }

        public static Result Fail(string msg, int errCode)
        {
            return Fail(msg, null, errCode);
        }
    }

    /// <summary>
    /// 带类型数据的操作结果（Status：1 成功，0 失败）
    /// </summary>
    public class Result<T>
    {
        /// <inheritdoc cref="Result.Data"/>
        public T Data { get; set; }

        /// <inheritdoc cref="Result.Status"/>
        public int Status { get; set; }

        /// <inheritdoc cref="Result.Message"/>
        public string Message { get; set; }

        /// <inheritdoc cref="Result.ErrorCode"/>
        public int? ErrorCode { get; set; }

        /// <inheritdoc cref="Result.Method"/>
        public string Method { get; set; }

        public static Result<T> Success(T data, string msg = "", string method = null, int? errorCode = null)
        {
            return new Result<T> { Status = ResultStatus.Success, Data = data, Message = msg, Method = method, ErrorCode = errorCode };
        }

        public static Result<T> Fail(string msg, T data = default, int? errorCode = null, string method = null)
        {
            return new Result<T> { Status = ResultStatus.Fail, Data = data, Message = msg, Method = method, ErrorCode = errorCode };
        }
    }
}
