using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Buy.BuyCount
{
    [System.Serializable]
    public class StatTypeBuyListBasePageParam : PageBaseParams
    {
        /// <summary>
        /// 含税价/无税价
        /// </summary>
        public int ChkXs { get; set; }
        /// <summary>
        /// 统计类型
        /// </summary>
        public string InputType { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 分组id
        /// </summary>
        public string Parid { get; set; }
        /// <summary>
        /// Defaults to an empty string so the procedure receives "" instead of null when no filter
        /// is set.
        /// </summary>
        public string Pid { get; set; } = "";
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string Bid { get; set; } = "";
        /// <summary>
        /// 成交单位ID
        /// </summary>
        public string Dealbid { get; set; } = "";
        /// <summary>
        /// 经手人ID
        /// </summary>
        public string Eid { get; set; } = "";
        /// <summary>
        /// 客戶編碼
        /// </summary>
        public string Kid { get; set; } = "";
        /// <summary>
        /// 單據 ARItem ID
        /// </summary>
        public string ARID { get; set; } = "";
        /// <summary>
        /// 单据类型
        /// </summary>
        public string Billtype { get; set; } = "";
        /// <summary>
        /// 部門編碼
        /// </summary>
        public string Did { get; set; } = "";
        /// <summary>
        /// 倉庫編碼
        /// </summary>
        public string Sid { get; set; } = "";
        public string Explain { get; set; } = "";
        public string Comment { get; set; } = "";
        /// <summary>
        /// 单位
        /// </summary>
        public int Unitconvert { get; set; }
        /// <summary>
        /// 使用辅数量账表
        /// </summary>
        public int Ptypeproperty { get; set; }
        /// <summary>
        /// 0不查找商品资料
        /// </summary>
        public string Pcid { get; set; } =  "";
        /// <summary>
        /// 是否审核
        /// </summary>
        public int IsPass { get; set; } = 1;
        /// <summary>
        /// 是否包含草稿
        /// </summary>
        public int IsDraft { get; set; } = 0;
        /// <summary>
        /// Unlike the other filters this has no default, so it may reach the procedure as null.
        /// </summary>
        public string StockTypeIds { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandId { get; set; } = "";
    }
}
