/*
 * Builds print data for a template. Details are indexed once by key text, then each master, in its
 * original order, collects its matching details. The two key lambdas also supply the property
 * names sent as keyFields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ac.Model.System.Print;

namespace System
{
    /// <summary>
    /// 打印数据：主表行各带其明细行（明细的关联键等于主表的主键），交给打印模板
    /// </summary>
    public static class PrintTools
    {
        /// <summary>
        /// data 为主表行按原顺序的列表，每项 { Master, Details }；keyFields 为"主键属性名,明细关联键属性名"，如 "Id,Mid"
        /// </summary>
        public static PrintResultDto CreateObject<TMaster, TDetail, TMasterKey, TDetailKey>(List<TMaster> masters, List<TDetail> details,
            Expression<Func<TMaster, TMasterKey>> masterKey, Expression<Func<TDetail, TDetailKey>> detailKey, string templateName)
        {
            // Compiling both lambdas once, before any rows are handled, keeps the per-row work to
            // plain delegate calls.
            Func<TMaster, TMasterKey> getMasterKey = masterKey.Compile();
            Func<TDetail, TDetailKey> getDetailKey = detailKey.Compile();
            // Keys are compared by their text, so an int key matches a long key of the same value.
            var detailLookup = (details ?? new List<TDetail>()).ToLookup(d => Convert.ToString(getDetailKey(d)));
            // A master with no match still appears with an empty Details list, while a detail
            // whose key matches no master is left out. A null masters or details list counts as
            // empty.
            return new PrintResultDto
            {
                templateName = templateName,
                keyFields = $"{MemberName(masterKey.Body)},{MemberName(detailKey.Body)}",
                data = (masters ?? new List<TMaster>())
                    .Select(m => new { Master = m, Details = detailLookup[Convert.ToString(getMasterKey(m))].ToList() })
                    .ToList()
            };
        }

        private static string MemberName(Expression body)
        {
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }
            // A lambda that is not a plain member access, such as p => p.A + p.B, leaves its side
            // of keyFields without a name.
            return body is MemberExpression member ? member.Member.Name : string.Empty;
        }
    }
}
