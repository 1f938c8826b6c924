/*
 * Holds settable values only; nothing here checks that Digits is non-negative.
 */
namespace Galbenia.Web.Script.UI.Columns
{
    /// <summary>
    /// 一类数字列的显示精度：小数位数 Digits，SupplyZero 为真时补足末尾的 0
    /// </summary>
    public class NumberDigitEntity
    {
        public string TypeName { get; set; }

        public int Digits { get; set; }

        public bool SupplyZero { get; set; }
    }
}
