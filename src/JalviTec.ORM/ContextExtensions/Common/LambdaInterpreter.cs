/*
 * Turns a boolean lambda into SQL condition text by walking it with a ConditionVisitor and
 * returning the condition it collected.
 */
using System;
using System.Linq.Expressions;

namespace JalviTec.ORM.ContextExtensions.Common
{
    internal class LambdaInterpreter
    {
        internal static string GetWhereByLambda<T>(Expression<Func<T, bool>> predicate)
        {
            var visitor = new ConditionVisitor();
            visitor.Visit(predicate);
            return visitor.Condition();
        }
    }
}
