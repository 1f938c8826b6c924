using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    ///		外币方案
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class AcCurrencyDto
    {
        /// <summary>
        /// Identifier of the currency scheme. As an int it reads 0 when not supplied, while
        /// UserCode and FullName stay null.
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        ///		外币方案编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        ///		外币方案名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        ///		所放科目计价类型3数量5外币
        /// </summary>
        public int BasisType { get; set; }
        /// <summary>
        ///		所放科目计价对应列
        /// </summary>
        public int SysRow { get; set; }
        /// <summary>
        ///		外币汇率
        /// </summary>
        public decimal Rate { get; set; }
    }
}
