using TelriDor;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.PtypePriceInfo
{
    /// <summary>
    /// Prices of one product unit to save; Pid and Uid identify the row.
    /// </summary>
    public class SavePtypeInfoEntity
    {
        /// <summary>
        /// pid
        /// </summary>
        public int Pid { get; set; }

        /// <summary>
        /// preSaleprice1
        /// </summary>
        public decimal PreSaleprice1 { get; set; }

        /// <summary>
        /// PreSaleprice2
        /// </summary>
        public decimal PreSaleprice2 { get; set; }

        /// <summary>
        /// 销售价3
        /// </summary>
        public decimal PreSaleprice3 { get; set; }

        /// <summary>
        /// 销售价4
        /// </summary>
        public decimal PreSaleprice4 { get; set; }

        /// <summary>
        /// 销售价5
        /// </summary>
        public decimal PreSaleprice5 { get; set; }

        /// <summary>
        /// 销售价6
        /// </summary>
        public decimal PreSaleprice6 { get; set; }

        /// <summary>
        /// 销售价7
        /// </summary>
        public decimal PreSaleprice7 { get; set; }

        /// <summary>
        /// 销售价8
        /// </summary>
        public decimal PreSaleprice8 { get; set; }

        /// <summary>
        /// 销售价9
        /// </summary>
        public decimal PreSaleprice9 { get; set; }

        /// <summary>
        /// 销售价10
        /// </summary>
        public decimal PreSaleprice10 { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        public decimal Retailprice { get; set; }

        /// <summary>
        /// 最高销售价
        /// </summary>
        public decimal Topsaleprice { get; set; }

        /// <summary>
        /// 最低销售价
        /// </summary>
        public decimal Lowsaleprice { get; set; }

        /// <summary>
        /// 购买价1
        /// </summary>
        public decimal Prebuyprice1 { get; set; }

        /// <summary>
        /// 购买价2
        /// </summary>
        public decimal Prebuyprice2 { get; set; }

        /// <summary>
        /// 购买价3
        /// </summary>
        public decimal Prebuyprice3 { get; set; }

        /// <summary>
        /// 购买价4
        /// </summary>
        public decimal Prebuyprice4 { get; set; }

        /// <summary>
        /// 购买价5
        /// </summary>
        public decimal Prebuyprice5 { get; set; }

        /// <summary>
        /// TOpBuyPrice
        /// </summary>
        public decimal Topbuyprice { get; set; }

        /// <summary>
        /// ReferCostPrice
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 参考价
        /// </summary>
        public decimal Recprice { get; set; }
        /// <summary>
        /// 销售参考价
        /// </summary>
        public decimal RecSaleprice { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public int Uid { get; set; }
    }
}
