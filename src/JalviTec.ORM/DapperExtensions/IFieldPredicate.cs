/*
 * Predicate comparing one property with a value held as object.
 */
namespace JalviTec.ORM.DapperExtensions
{
    /// <summary>
    /// 属性与值比较的谓词
    /// </summary>
    public interface IFieldPredicate : IBasePredicate
    {
        object Value { get; set; }
    }
}
