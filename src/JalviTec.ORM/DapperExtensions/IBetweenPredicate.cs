/*
 * Predicate whose property lies within the range held in BetweenValues.
 */
namespace JalviTec.ORM.DapperExtensions
{
    /// <summary>
    /// 属性在两个值之间的谓词
    /// </summary>
    public interface IBetweenPredicate : IBasePredicate
    {
        BetweenValues Value { get; set; }
    }
}
