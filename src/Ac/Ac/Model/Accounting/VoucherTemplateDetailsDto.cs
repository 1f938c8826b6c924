using Ac.Model.Enum.Bill;
using Ac.Model.Enum.Voucher;
using Models;

namespace Ac.Model.Accounting
{
    /// <summary>
    /// One entry line of a voucher template, together with the account checks applied when vouchers
    /// are generated from it.
    /// </summary>
    public class VoucherTemplateDetailsDto
    {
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
        /// 检查科目设置-检查币种
        /// </summary>
        public bool ValidCurrency { get; set; }

        /// <summary>
        /// 检查科目设置-检查币种id
        /// </summary>
        public int ValidCid { get; set; }

        /// <summary>
        /// 检查科目设置-检查数量
        /// </summary>
        public bool ValidQty { get; set; }

        /// <summary>
        /// 辅助核算项往来单位开启校验
        /// </summary>
        public bool CheckBtype { get; set; }
        /// <summary>
        /// 辅助核算项部门开启校验
        /// </summary>
        public bool CheckDepartment { get; set; }
        /// <summary>
        /// 辅助核算项个人开启校验
        /// </summary>
        public bool CheckEmployee { get; set; }
        /// <summary>
        /// 辅助核算项商品开启校验
        /// </summary>
        public bool CheckPtype { get; set; }
    }
}
