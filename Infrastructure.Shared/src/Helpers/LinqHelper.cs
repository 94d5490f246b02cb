/*
 * Provides constant true and false predicates as expression trees, for example as starting points
 * when combining filters.
 */
using System.Linq.Expressions;

namespace Infrastructure.Shared.Helpers
{
    public static class LinqHelper
    {
        // 表达式总为真，恒为真，直接返回true
        public static Expression<Func<T, bool>> True<T>() => x => true;
        // 表达式总为假,恒为假,直接返回false
        public static Expression<Func<T, bool>> False<T>() => x => false;
    }
}
