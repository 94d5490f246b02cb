/*
 * Provides enum helpers for a numeric value and for DescriptionAttribute text, plus a card type
 * code enum.
 */
using System;
using System.ComponentModel;

namespace Infrastructure.Shared.Extensions
{
    public static class ExtendEnum
    {
        /// <summary>
        /// 卡类型编码（与 CARD_INFO.CardType 相同）
        /// </summary>
        public enum CardTypeCode
        {
            AuthorCard = 0,
        }

        public static int ToInt(this Enum e)
        {
            if (e == null) return -1;
            // For int-backed enums the hash code equals the numeric value; a null enum gives -1.
            return e.GetHashCode();
        }

        /// <summary>
        /// 取得列舉值的DescriptionAttribute屬性值
        /// </summary>
        /// <param name="enumValue">列舉值</param>
        /// <returns>Description字串</returns>
        public static string GetDescription(this Enum enumValue)
        {
            string text = enumValue.ToString();
            // GetField is null for a value with no named member, such as (CardTypeCode)5, so the
            // plain ToString text "5" is returned.
            var attributes = enumValue.GetType().GetField(text)?.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return (attributes == null || attributes.Length == 0) ? text : ((DescriptionAttribute)attributes[0]).Description;
        }

    }
}
