using System;
using Ac.Model.Enum.Bill;


namespace Models
{

    /// <summary>
    /// 凭证模板
    /// </summary>
    [SqlSugar.SugarTable("Ac_Bas_Template_Voucher_Index")]
    [System.Serializable]
    public class Ac_Bas_Template_Voucher_Index_Db : System.BasicsDb
    {
        /// <summary>
        /// String columns start out empty rather than null, and ModifyDate starts out null.
        /// </summary>
        public Ac_Bas_Template_Voucher_Index_Db()
        {
            UserCode = string.Empty;
            FullName = string.Empty;
            ModifyDate = default(System.DateTime?);
            Explain = string.Empty;
            Comment = string.Empty;
        }
        /// <summary>
        /// This is the account set Id.
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 1标准 2自定义
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 模板编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 凭证类型
        /// </summary>
        public BillVoucherType VoucherType { get; set; }

        /// <summary>
        /// 默认使用
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// 模板来源 00:凭证模板，1：自动生成 2:订阅 3:订阅时实例化模板
        /// </summary>
        public short? SourceType { get; set; }
        /// <summary>
        /// 结转类型
        /// 1：无结转/一般转账 2：月结-收入类 3：月结-支出类 4：期间损益结转-收入类 5：期间损益结转-支出类
        /// </summary>
        public int CostType { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int CreateId { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int ModifyId { get; set; }

        /// <summary>
        /// 特定情况处理
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }




    }


    /// <summary>
    /// Transfer copy of the template index. Unlike the entity, it carries Id, CreateDate and
    /// ModifyDate.
    /// </summary>
    [Serializable]
    public class Ac_Bas_Template_Voucher_Index_Dto
    {
        public long Id { get; set; }
      
        public int Sid { get; set; }

        /// <summary>
        /// 1标准 2自定义
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 模板编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 凭证类型
        /// </summary>
        public BillVoucherType VoucherType { get; set; }

        /// <summary>
        /// 默认使用
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// 模板来源 00:凭证模板，1：自动生成，2:订阅 3:订阅时实例化模板
        /// </summary>
        public short? SourceType { get; set; }

        /// <summary>
        /// 结转类型
        /// 1：无结转/一般转账 2：月结-收入类 3：月结-支出类 4：期间损益结转-收入类 5：期间损益结转-支出类
        /// </summary>
        public int CostType { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int CreateId { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int ModifyId { get; set; }

        /// <summary>
        /// 特定情况处理
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }


        /// <summary>
        /// Creation and last change times. ModifyDate is null until the template is modified.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }


    }
}
