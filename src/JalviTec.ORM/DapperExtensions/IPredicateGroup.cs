using System.Collections.Generic;

namespace JalviTec.ORM.DapperExtensions
{
    /// <summary>
    /// 以 AND / OR 连接的一组谓词
    /// </summary>
    public interface IPredicateGroup : IPredicate
    {
        GroupOperator Operator { get; set; }

        IList<IPredicate> Predicates { get; set; }
    }
}
