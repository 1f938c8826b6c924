/*
 * Chooses what a pie chart slice label shows: the name, the value, its percentage share, a
 * combination of these, or nothing.
 */
namespace Galbenia.Web.Script
{
    /// <summary>
    /// The members have no explicit numbers, so their values follow declaration order from zero,
    /// and reordering them changes those values.
    /// </summary>
    public enum PieLabelType
    {
        /// <summary>
        /// 显示为单元名+数值
        /// </summary>
        Name_Value,
        /// <summary>
        /// 显示为单元名+数值所占的百分比
        /// </summary>
        Name_Percent,
        /// <summary>
        /// 显示为单元名+数值+数值所占的百分比
        /// </summary>
        Name_Value_Percent,
        /// <summary>
        /// 显示为数值
        /// </summary>
        Value,
        /// <summary>
        /// 显示为数值所占的百分比
        /// </summary>
        Percent,
        /// <summary>
        /// 显示为单元名
        /// </summary>
        Name,
        /// <summary>
        /// 不显示
        /// </summary>
        None
    }
}
