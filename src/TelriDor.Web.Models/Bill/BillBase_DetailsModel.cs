/*
 * Data shape for one detail (child) row of a bill: its server-side row index, the parent
 * BillNumberID, its own ID and order, the opening-bill flag, the book quantity, the in/out
 * direction, and 32 user-defined slots. There is no logic here; stock detail models inherit these
 * members through StocksModules_DetailsBaseModel. The slots hold strings for Ud1–Ud15 and Ud32,
 * nullable decimals for Ud16–Ud25, and nullable int selector IDs for Ud26–Ud31, with a matching
 * name string for each selector.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.ORM;

namespace TelriDor.Web.Models.Bill
{
    /// <summary>
    /// 单据子体（普通单据Details直接使用这个）
    /// <remarks>
    /// 对应工程：配置中心-单据模块-更新单据数据库目录：更新必要数据库列表目录-子表
    /// </remarks>
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BillBase_DetailsModel : IBillDetailsIDAgreeOn<int>, IBillUserDefineDetailsAgreeOn
    {
        /// <summary>
        /// 服务器端行自增ID
        /// </summary>
        public Int32 __RowIndex { get; set; }
        /// <summary>
        /// 主表ID
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// 子表ID
        /// </summary>
        public Int32 ID { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public Int32 ShowOrder { get; set; }

        /// <summary>
        /// 是否是期初单据
        /// </summary>
        public Int32 IsIni { get; set; }

        /// <summary>
        /// 账存数
        /// </summary>
        public Decimal? AccountQty { get; set; }
        /// <summary>
        /// 出入库(1:入，-1:出)
        /// </summary>
        public Int32 InOrOut { get; set; }

        /// <summary>
        /// 用户自定义字段...15个字符串
        /// </summary>
        public String BillDIY_Ud1 { get; set; }
        /// <summary>
        /// Ud2 through Ud15 continue the free-text string slots begun by Ud1; a slot that is never
        /// assigned stays null.
        /// </summary>
        public String BillDIY_Ud2 { get; set; }
        public String BillDIY_Ud3 { get; set; }
        public String BillDIY_Ud4 { get; set; }
        public String BillDIY_Ud5 { get; set; }
        public String BillDIY_Ud6 { get; set; }
        public String BillDIY_Ud7 { get; set; }
        public String BillDIY_Ud8 { get; set; }
        public String BillDIY_Ud9 { get; set; }
        public String BillDIY_Ud10 { get; set; }
        public String BillDIY_Ud11 { get; set; }
        public String BillDIY_Ud12 { get; set; }
        public String BillDIY_Ud13 { get; set; }
        public String BillDIY_Ud14 { get; set; }
        public String BillDIY_Ud15 { get; set; }

        /// <summary>
        /// 用户自定义字段...10个数值
        /// </summary>
        public Decimal? BillDIY_Ud16 { get; set; }
        /// <summary>
        /// Ud17 through Ud25 continue the nullable decimal slots, so a null value can be told apart
        /// from an entered zero.
        /// </summary>
        public Decimal? BillDIY_Ud17 { get; set; }
        public Decimal? BillDIY_Ud18 { get; set; }
        public Decimal? BillDIY_Ud19 { get; set; }
        public Decimal? BillDIY_Ud20 { get; set; }
        public Decimal? BillDIY_Ud21 { get; set; }
        public Decimal? BillDIY_Ud22 { get; set; }
        public Decimal? BillDIY_Ud23 { get; set; }
        public Decimal? BillDIY_Ud24 { get; set; }
        public Decimal? BillDIY_Ud25 { get; set; }

        /// <summary>
        /// 用户自定义数值...6个基础资料选择器
        /// </summary>
        public Int32? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// Ud27 through Ud31 continue the nullable int selector slots; null means no record was
        /// chosen for that slot.
        /// </summary>
        public Int32? BillDIY_Ud27 { get; set; }
        public Int32? BillDIY_Ud28 { get; set; }
        public Int32? BillDIY_Ud29 { get; set; }
        public Int32? BillDIY_Ud30 { get; set; }
        public Int32? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// 用户自定义名称...6个基础资料选择器
        /// </summary>
        public String BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// Each BillDIYFullname_UdN holds the display name for the BillDIY_UdN selector ID with the
        /// same number (26–31); the two are separate properties, so code that sets one must set the
        /// other too.
        /// </summary>
        public String BillDIYFullname_Ud27 { get; set; }
        public String BillDIYFullname_Ud28 { get; set; }
        public String BillDIYFullname_Ud29 { get; set; }
        public String BillDIYFullname_Ud30 { get; set; }
        public String BillDIYFullname_Ud31 { get; set; }

        /// <summary>
        /// 用户自定义字段...一个字符串（单选下拉）
        /// </summary>
        public String BillDIY_Ud32 { get; set; }
    }
}
