/*
 * Base for predicates that target one entity property by name.
 */
namespace JalviTec.ORM.DapperExtensions
{
    /// <summary>
    /// 针对实体某一属性的条件谓词
    /// </summary>
    public interface IBasePredicate : IPredicate
    {
        string PropertyName { get; set; }
    }
}
