namespace TelriDor.Web.Models.Currency
{
    using System;
    /// <summary>
    /// 币种实体
    /// </summary>
    public class CurrencyBaseInfoEntity
    {
        /// <summary>
        /// 币种标识
        /// </summary>
        public Int32 CID { get; set; }
        /// <summary>
        /// 币种编码
        /// </summary>
        public String UserCode { get; set; }
        /// <summary>
        /// 币种名称
        /// </summary>
        public String Fullname { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public Decimal Rate { get; set; }
        /// <summary>
        /// 按原币 1    按其他币别 2
        /// </summary>
        public Int32 BasisType { get; set; }
        /// <summary>
        /// 是否是系统内置数据
        /// </summary>
        public Boolean SysRow { get; set; }
        /// <summary>
        /// 是否删除
        /// </summary>
        public Boolean Delete { get; set; }
    }
}
