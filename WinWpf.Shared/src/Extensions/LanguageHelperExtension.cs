/*
 * Extension methods that look up localized text through Furion's L.Text indexer. TranslateL
 * returns the localized string for a key, applying format arguments when any are given.
 * TranslateErrorX parses a pipe-separated error string, localizes its message part using the
 * remaining parts as arguments, and appends the error code in brackets.
 */
using Furion.Localization;

namespace WinWpf.Shared.Extensions;

/// <summary>
/// 国际化帮助类
/// </summary>
public static class LanguageHelperExtension
{
    /// <summary>
    /// 翻译中文关键字
    /// <para>{0} {1} ...</para>
    /// </summary>
    /// <param name="key"></param>
    /// <param name="objects"></param>
    /// <returns></returns>
    public static string TranslateL(this string? key, params object[] objects)
    {
        // Null or empty keys are returned unchanged, without a lookup.
        if (string.IsNullOrEmpty(key))
            return key!;

        return objects == null || objects.Length == 0 ?
            L.Text[key]! : L.Text[key, objects]!;
    }

    /// <summary>
    /// 翻译生成错误响应关键字
    /// <para>格式 TranslateErrorX|errcode|Text</para>
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string TranslateErrorX(this string? key)
    {
        if (string.IsNullOrEmpty(key))
            return string.Empty;

        var splitMessage = key.Split("|");
        // With fewer than three parts, the string is returned untranslated. The first part is
        // ignored. "TranslateErrorX|E1|Bad {0}|x" gives code "E1", message "Bad {0}" and the
        // arguments ["x"], and the result is the localized message followed by "[E1]". With
        // exactly three parts, the argument range is empty.
        if (splitMessage.Length < 3)
            return key;

        var errCode = splitMessage[1];
        var errMessage = splitMessage[2];
        var errArgs = splitMessage[3..];

        return L.Text[errMessage, errArgs]! + $"[{errCode}]";
    }
}
