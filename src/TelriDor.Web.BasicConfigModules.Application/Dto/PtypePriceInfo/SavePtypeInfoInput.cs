namespace TelriDor.Web.BasicConfigModules.Application.Dto.PtypePriceInfo
{
    using Galbenia.AutoMappers;
    using TelriDor.Web.BasicConfigModules.Domain.Model.PtypePriceInfo;

    /// <summary>
    /// 保存商品信息输入
    /// </summary>
    [CreateMapTo(typeof(SavePtypeInfoEntity))]
    public class SavePTypeInfoInput
    {
        /// <summary>
        /// 商品id
        /// </summary>
        public int Pid { get; set; }

        /// <summary>
        /// Carries the pager identifier for the page that sent the edit.
        /// </summary>
        public string PagerId { get; set; }


        #region  售价管理
        /// <summary>
        /// 售价1
        /// </summary>
        public decimal PreSaleprice1 { get; set; }
        /// <summary>
        /// 售价2
        /// </summary>
        public decimal PreSaleprice2 { get; set; }
        /// <summary>
        /// 售价3
        /// </summary>
        public decimal PreSaleprice3 { get; set; }
        /// <summary>
        /// 售价4
        /// </summary>
        public decimal PreSaleprice4 { get; set; }
        /// <summary>
        /// 售价5
        /// </summary>
        public decimal PreSaleprice5 { get; set; }

        /// <summary>
        /// 售价6
        /// </summary>
        public decimal PreSaleprice6 { get; set; }

        /// <summary>
        /// 售价7
        /// </summary>
        public decimal PreSaleprice7 { get; set; }

        /// <summary>
        /// 售价8
        /// </summary>
        public decimal PreSaleprice8 { get; set; }

        /// <summary>
        /// 售价9
        /// </summary>
        public decimal PreSaleprice9 { get; set; }

        /// <summary>
        /// 售价10
        /// </summary>
        public decimal PreSaleprice10 { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        public decimal Retailprice { get; set; }
        /// <summary>
        /// 限价
        /// </summary>
        public decimal Topsaleprice { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal Lowsaleprice { get; set; }
        #endregion

        #region 进价管理
        /// <summary>
        /// 采购价1
        /// </summary>
        public decimal Prebuyprice1 { get; set; }
        /// <summary>
        /// 采购价2
        /// </summary>
        public decimal Prebuyprice2 { get; set; }
        /// <summary>
        /// 采购价3
        /// </summary>
        public decimal Prebuyprice3 { get; set; }

        /// <summary>
        /// 采购价4
        /// </summary>
        public decimal Prebuyprice4 { get; set; }

        /// <summary>
        /// 采购价5
        /// </summary>
        public decimal Prebuyprice5 { get; set; }

        /// <summary>
        /// 限价
        /// </summary>
        public decimal Topbuyprice { get; set; }
        /// <summary>
        /// 参考成本
        /// </summary>
        public decimal ReferCostPrice { get; set; }
        /// <summary>
        /// 上次进价
        /// </summary>
        public decimal Recprice { get; set; }
        /// <summary>
        /// 上次售价
        /// </summary>
        public decimal RecSaleprice { get; set; }
        #endregion

        /// <summary>
        /// The unit id the prices belong to; 0 when it is not supplied.
        /// </summary>
        public int Uid { get; set; }
    }
}
