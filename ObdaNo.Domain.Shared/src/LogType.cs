/*
 * Kinds of log entry, each with a Chinese Description label; Information and Message share one
 * label.
 */
using System.ComponentModel;

namespace ObdaNo.Domain.Shared;

public enum LogType
{
    [Description("系统")] System = 0,
    [Description("消息")] Information = 1,
    [Description("警告")] Warning = 2,
    [Description("错误")] Error = 3,
    [Description("接收")] Receive = 4,
    [Description("消息")] Message = 5,
    [Description("发送")] Send = 6
}
