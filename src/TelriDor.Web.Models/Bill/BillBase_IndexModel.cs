/*
 * Data shape for a bill header. It holds creation time, remarks, the bill number, date and time,
 * code, type, maker and reviewer IDs and names, the last update time, user-defined slots Ud1–Ud32
 * laid out as in the detail model, and header-only display slots Ud33–Ud50. The only logic is
 * BillDate, whose setter normalises any date text it receives to a yyyy-MM-dd string. CreateDate
 * is preset to the local time at construction. StocksModules_IndexBaseModel derives from this
 * class to add handler, party and supplier fields.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.ORM;

namespace TelriDor.Web.Models.Bill
{
    /// <summary>
    /// 单据（普通单据Index直接使用这个）
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BillBase_IndexModel : IBillUserDefineIndexAgreeOn, IEntity
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }

        /// <summary>
        /// 单据理由
        /// </summary>
        public String Explain { get; set; }

        /// <summary>
        /// 是否是期初单据
        /// </summary>
        public Boolean IsIni { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// Backing store for BillDate; it stays null until the setter runs, so reading before
        /// assignment returns null.
        /// </summary>
        private string _BillDate;
        /// <summary>
        /// 单据日期
        /// </summary>
        public String BillDate
        {
            // Returns the already-normalised text as stored; no parsing happens on read.
            get
            {
                return _BillDate;
            }

            // Every assignment parses the value and re-formats it, so the stored text never keeps
            // a time part or the caller's original layout.
            set
            {
                // Convert.ToDateTime parses the value using the current culture, and then only
                // year, month and day are kept, with two-digit month and day. A null value becomes
                // DateTime.MinValue and is stored as year 0001. Text that cannot be parsed throws
                // FormatException, and _BillDate keeps its previous value.
                _BillDate = Convert.ToDateTime(value).ToString("yyyy-MM-dd");
            }
        }
        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        /// <remarks>
        /// 单据编码8大型财务软件单据编码最大20长度，左边加0的问题
        /// </remarks>
        public String BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public Int32 Maker { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        public String MakerName { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public Int32 Reviser { get; set; }

        /// <summary>
        /// 审核人名称
        /// </summary>
        public String ReviserName { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 用户自定义字段...15个字符串
        /// </summary>
        public String BillDIY_Ud1 { get; set; }
        /// <summary>
        /// Ud2–Ud15 are string slots that use the same numbering as the detail model, so header
        /// slot N and detail slot N share one number space.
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
        /// Ud17–Ud25 are nullable decimal slots; null marks an unset value rather than zero.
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
        /// Ud27–Ud31 are nullable int selector IDs, each paired by number with a
        /// BillDIYFullname_UdN name below.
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
        /// Name strings for selector slots 26–31; nothing keeps them in sync with the IDs above.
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

        /// <summary>
        /// 用户自定义字段...各种单据显示字段, 以及从销售订单类单据带到发货单/
        /// 和采购订单类单据带到收货单的字段
        /// </summary>
        public String BillDisplay_Ud33 { get; set; }
        /// <summary>
        /// Display slots Ud34–Ud50 continue Ud33. They are string-only and exist only on the
        /// header, with no counterpart in BillBase_DetailsModel.
        /// </summary>
        public String BillDisplay_Ud34 { get; set; }
        public String BillDisplay_Ud35 { get; set; }
        public String BillDisplay_Ud36 { get; set; }
        public String BillDisplay_Ud37 { get; set; }
        public String BillDisplay_Ud38 { get; set; }
        public String BillDisplay_Ud39 { get; set; }
        public String BillDisplay_Ud40 { get; set; }
        public String BillDisplay_Ud41 { get; set; }
        public String BillDisplay_Ud42 { get; set; }
        public String BillDisplay_Ud43 { get; set; }
        public String BillDisplay_Ud44 { get; set; }
        public String BillDisplay_Ud45 { get; set; }
        public String BillDisplay_Ud46 { get; set; }
        public String BillDisplay_Ud47 { get; set; }
        public String BillDisplay_Ud48 { get; set; }
        public String BillDisplay_Ud49 { get; set; }
        /// <summary>
        /// Ud50 is the last display slot; the display range is Ud33–Ud50, 18 slots in all.
        /// </summary>
        public String BillDisplay_Ud50 { get; set; }

    }
}
