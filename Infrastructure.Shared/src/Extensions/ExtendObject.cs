using System;

namespace Infrastructure.Shared.Extensions
{
    /// <summary>
    /// object 的检查与转换
    /// </summary>
    public static class ExtendObject
    {
        /// <summary>
        /// 字符串是否为 null 或空
        /// </summary>
        public static bool IsNullOrEmpty(string str)
        {
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// 值的文本是否非 null 且非空
        /// </summary>
        public static bool IsNotEmptyOrNull(this object obj)
        {
            return !string.IsNullOrEmpty(obj?.ToString());
        }

        /// <summary>
        /// 按文本转为整数（如 '3'、"12"、5），无法转换时返回 defaultValue
        /// </summary>
        public static int ToInt(this object obj, int defaultValue = 0)
        {
            return int.TryParse(obj?.ToString(), out var value) ? value : defaultValue;
        }

        /// <summary>
        /// 转为布尔值：bool 原样；文本 "true"/"false"（不区分大小写）；整数非 0 为 true；其余为 false
        /// </summary>
        public static bool ToBool(this object obj)
        {
            if (obj is bool b)
            {
                return b;
            }
            var text = obj?.ToString()?.Trim();
            if (bool.TryParse(text, out b))
            {
                return b;
            }
            return long.TryParse(text, out var number) && number != 0;
        }
    }
}
