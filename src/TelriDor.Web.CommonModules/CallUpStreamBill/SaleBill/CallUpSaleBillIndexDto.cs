/*
 * Header of a sale bill being called up, returned as the ICallUpStreamDto with its detail rows
 * attached. CallUpSaleBillDataProvider fills the unit, warehouse, currency, employee, department,
 * bill type and bill number fields from its header query. Those aliases, such as kinid,
 * kinfullname, cfullname and dealbname, match these property names apart from letter case. That
 * query selects neither SID nor any BillDIY or BillDisplay column, so they stay at their defaults
 * unless UserDefineIndexDataBind, which receives this object, sets them. The user-defined slots
 * are numbered 1 to 50 with no gaps: strings 1–15, decimals 16–25, ids 26–31, text 32 and display
 * strings 33–50.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.CallUpStreamBill.SaleBill
{
    /// <summary>
    /// 用于表示从拉单接口反应过来的数据
    /// 销售单的下游数据包含数据库中对应的表的字段
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CallUpSaleBillIndexDto : ICallUpStreamDto, IBillUserDefineIndexAgreeOn
    {
        #region 获取上游单据中的数据
        /// <summary>
        /// 往来单位id
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 往来单位全称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 交易单位id
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 交易单位名称
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 码出仓库 kinid
        /// </summary>
        public int KInId { get; set; }
        /// <summary>
        /// 码出仓库名称
        /// </summary>
        public string KInFullname { get; set; }
        /// <summary>
        /// 往来账币别id
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 往来账币别
        /// </summary>
        public string CFullname { get; set; }
        /// <summary>
        /// 币别记账汇率 = Bill_SaleIndex.Rate
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 交易类型id = Bill_SaleIndex.SID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 表体数据
        /// </summary>
        public List<CallUpSaleBillDetailsDto> Details { get; set; }
        /// <summary>
        /// 员工id
        /// </summary>
        public int EId { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string EFullname { get; set; }
        /// <summary>
        /// 部门id
        /// </summary>
        public int DId { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullname { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 单据主键
        /// </summary>
        public long BillNumberId { get; set; }
        #endregion
        #region 自定义字段
        /// <summary>
        /// 自定义字符串
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        /// <summary>
        /// Ud2 through Ud15 continue the string slots begun by Ud1, fifteen in all.
        /// </summary>
        public string BillDIY_Ud2 { get; set; }
        public string BillDIY_Ud3 { get; set; }
        public string BillDIY_Ud4 { get; set; }
        public string BillDIY_Ud5 { get; set; }
        public string BillDIY_Ud6 { get; set; }
        public string BillDIY_Ud7 { get; set; }
        public string BillDIY_Ud8 { get; set; }
        public string BillDIY_Ud9 { get; set; }
        public string BillDIY_Ud10 { get; set; }
        public string BillDIY_Ud11 { get; set; }
        public string BillDIY_Ud12 { get; set; }
        public string BillDIY_Ud13 { get; set; }
        public string BillDIY_Ud14 { get; set; }
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// 自定义数字型
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        /// <summary>
        /// Ud17 through Ud25 complete the ten nullable decimal slots from Ud16, so a slot with no
        /// value stays null rather than 0.
        /// </summary>
        public decimal? BillDIY_Ud17 { get; set; }
        public decimal? BillDIY_Ud18 { get; set; }
        public decimal? BillDIY_Ud19 { get; set; }
        public decimal? BillDIY_Ud20 { get; set; }
        public decimal? BillDIY_Ud21 { get; set; }
        public decimal? BillDIY_Ud22 { get; set; }
        public decimal? BillDIY_Ud23 { get; set; }
        public decimal? BillDIY_Ud24 { get; set; }
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// 自定义基础数据型数据
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// Ud27 through Ud31 complete the six nullable id slots from Ud26; each id has a
        /// BillDIYFullname property with the same number for its name.
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// 自定义基础数据型全称
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// BillDIYFullname_Ud27 to Ud31 hold names for the ids in BillDIY_Ud27 to Ud31, matched by
        /// number: Ud28's name goes with BillDIY_Ud28.
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
        /// <summary>
        /// 自定义文本型
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// 图片数据集
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }
        /// <summary>
        /// Ud34 through Ud50 complete the eighteen display string slots that start at Ud33, after
        /// the single text slot Ud32.
        /// </summary>
        public string BillDisplay_Ud34 { get; set; }
        public string BillDisplay_Ud35 { get; set; }
        public string BillDisplay_Ud36 { get; set; }
        public string BillDisplay_Ud37 { get; set; }
        public string BillDisplay_Ud38 { get; set; }
        public string BillDisplay_Ud39 { get; set; }
        public string BillDisplay_Ud40 { get; set; }
        public string BillDisplay_Ud41 { get; set; }
        public string BillDisplay_Ud42 { get; set; }
        public string BillDisplay_Ud43 { get; set; }
        public string BillDisplay_Ud44 { get; set; }
        public string BillDisplay_Ud45 { get; set; }
        public string BillDisplay_Ud46 { get; set; }
        public string BillDisplay_Ud47 { get; set; }
        public string BillDisplay_Ud48 { get; set; }
        public string BillDisplay_Ud49 { get; set; }
        public string BillDisplay_Ud50 { get; set; }
        #endregion
    }
}
