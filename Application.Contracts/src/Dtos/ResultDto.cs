namespace Application.Contracts.Dtos;

/// <summary>
/// 统一返回结果
/// </summary>
public class ResultDto<T>
{
    /// <summary>
    /// 返回状态码
    /// </summary>
    public int? StatusCode { get; set; }

    /// <summary>
    /// 数据
    /// </summary>
    public T? Data { get; set; }

    /// <summary>
    /// 是否成功状态
    /// </summary>
    public bool Succeeded { get; set; }

    /// <summary>
    /// 响应时间
    /// </summary>
    public long Timestamp { get; set; }

    public object? Extras { get; set; }

    /// <summary>
    /// 错误提示信息
    /// </summary>
    public string? Errors { get; set; }

    /// <summary>
    /// 消息
    /// </summary>
    public string? Message { get; set; }

    /// <summary>
    /// 错误代码
    /// </summary>
    public int? ErrorCode { get; set; }

    /// <summary>
    /// 是否成功(if (!result))
    /// </summary>
    public static implicit operator bool(ResultDto<T>? result) => result?.Succeeded == true;
}

/// <summary>
/// 无类型数据的返回结果,Data 为 string
/// </summary>
public class ResultDto : ResultDto<string>
{
}
