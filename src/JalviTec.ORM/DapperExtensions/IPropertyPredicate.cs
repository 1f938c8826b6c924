/*
 * Predicate comparing PropertyName with a second property, PropertyName2.
 */
namespace JalviTec.ORM.DapperExtensions
{
    /// <summary>
    /// 两个实体属性之间比较的谓词
    /// </summary>
    public interface IPropertyPredicate : IBasePredicate
    {
        string PropertyName2 { get; set; }
    }
}
