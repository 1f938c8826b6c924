/*
 * Ordering on one property, ascending when Ascending is true.
 */
namespace JalviTec.ORM.DapperExtensions
{
    /// <summary>
    /// 排序
    /// </summary>
    public interface ISort
    {
        string PropertyName { get; set; }

        bool Ascending { get; set; }
    }
}
