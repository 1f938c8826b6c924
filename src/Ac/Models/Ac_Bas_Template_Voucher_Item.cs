using System;
using Ac.Model.Accounting;
using Ac.Model.Enum.Voucher;


namespace Models
{
    /// <summary>
    /// 凭证模板
    /// </summary>
    [SqlSugar.SugarTable("Ac_Bas_Template_Voucher_Item")]
    [System.Serializable]
    public class Ac_Bas_Template_Voucher_Item_Db
    {
        /// <summary>
        /// Text columns start out empty rather than null. OtherData is left null.
        /// </summary>
        public Ac_Bas_Template_Voucher_Item_Db()
        {

            TotalSource = string.Empty;
            UserCode = string.Empty;
            Comment = string.Empty;
        }

        /// <summary>
        /// Primary key as set by the caller. No identity attribute is present.
        /// </summary>
        [SqlSugar.SugarColumn(IsPrimaryKey = true)]
        public long Id { get; set; }

        /// <summary>
        /// 关联分录主表
        /// </summary>
        public long Mid { get; set; }

        /// <summary>
        /// 科目来源类型
        /// </summary>
        public AtypeSource AtypeSource { get; set; }

        /// <summary>
        /// 当AtypeSource为FixedAccounting 此字段为科目Id
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 当AtypeSource为FixedAccounting 此字段为科目编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 借贷方向
        /// </summary>
        public bool Direction { get; set; }
        /// <summary>
        /// 金额公式 ver2：可能会拓展 比如 表结构为单据（主表1、明细表2）、单据（主表3、明细表1,2）
        /// </summary>
        public string TotalSource { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 其他数据
        /// </summary>
        public string OtherData { get; set; }

    }

    /// <summary>
    /// Transfer copy of a template entry line, with the same fields as the entity.
    /// </summary>
    [Serializable]
    public class Ac_Bas_Template_Voucher_Item_Dto
    {
        public Ac_Bas_Template_Voucher_Item_Dto()
        {
        }

        public long Id { get; set; }

        /// <summary>
        /// 关联分录主表
        /// </summary>
        public long Mid { get; set; }

        /// <summary>
        /// 科目来源类型
        /// </summary>
        public AtypeSource AtypeSource { get; set; }

        /// <summary>
        /// 当AtypeSource为FixedAccounting 此字段为科目Id
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 当AtypeSource为FixedAccounting 此字段为科目编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 借贷方向
        /// </summary>
        public bool Direction { get; set; }
        /// <summary>
        /// 金额公式 ver2：可能会拓展 比如 表结构为单据（主表1、明细表2）、单据（主表3、明细表1,2）
        /// </summary>
        public string TotalSource { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 其他数据
        /// </summary>
        public string OtherData { get; set; }
    }
}
