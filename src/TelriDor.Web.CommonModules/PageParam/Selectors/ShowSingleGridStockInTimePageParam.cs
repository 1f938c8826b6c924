using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 某个时间点某个商品在某个仓库的流入库情况(单数量表格)
    /// </summary>
    [System.Serializable]
    public class ShowSingleGridStockInTimePageParam : PageBaseParams
    {
        /// <summary>
        ///商品编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 入库数量
        /// </summary>
        public string Qty { get; set; }
        /// <summary>
        /// 入库辅助数量
        /// </summary>
        public string IsUnittwo { get; set; }
        /// <summary>
        /// 入库仓库ID
        /// </summary>
        public string ktypeid { get; set; }
        /// <summary>
        /// 入库仓库名称
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 入库商品ID
        /// </summary>
        public string PtypeID { get; set; }
        
        /// <summary>
        /// 入库商家ID
        /// </summary>
        public string StypeID { get; set; }
        /// <summary>
        /// 入库货位ID
        /// </summary>
        public string CargoIDIn { get; set; }
        /// <summary>
        /// 入库货位
        /// </summary>
        public string CargoFullNameIn { get; set; }
        /// <summary>
        /// 是否物流商品
        /// </summary>
        public bool Ifwx { get; set; }
        /// <summary>
        /// 是否审核
        /// </summary>
        public bool _auditFlag { get; set; }
       /// <summary>
        /// 是否修改
        /// </summary>
        public bool _isEdit { get; set; }
        /// <summary>
        /// 是否是模态窗
        /// </summary>
        public bool ismodalform { get; set; }
        /// <summary>
        /// 是否只读
        /// </summary>
        public bool _isreadonly { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 商品属性
        /// </summary>
        public int IsAp { get; set; }
        /// <summary>
        /// 出库货位ID
        /// </summary>
        public string outcargoid { get; set; }
        /// <summary>
        /// 出库货位
        /// </summary>
        public string outcargofullname { get; set; }
        /// <summary>
        /// 生产批号
        /// </summary>
        public string Goodsnumbers { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDates { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDates { get; set; }
        /// <summary>
        /// 批次编号
        /// </summary>
        public string ItemIDs { get; set; }
        /// <summary>
        /// 是否赠品
        /// </summary>
        public string IsCombineds { get; set; }
        /// <summary>
        /// 是否能修改
        /// </summary>
        public bool IsCanModify { get; set; }
        /// <summary>
        /// 是否有按钮
        /// </summary>
        public bool _isVisibleBtn { get; set; }
    }
}
