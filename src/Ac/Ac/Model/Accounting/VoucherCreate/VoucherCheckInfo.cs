using Ac.Model.Enum.Bill;
using Ac.Model.Enum.Voucher;

namespace Ac.Model.Accounting.VoucherCreate
{
    /// <summary>
    /// Auxiliary checks for generation. They default to on, with currency Id 1 and quantity off.
    /// </summary>
    public class VoucherCheckInfo
    {
        /// <summary>
        /// 辅助项是否生成默认值：数量
        /// </summary>
        public bool ValidQty { get; set; }
        /// <summary>
        /// 科目设置币种校验
        /// </summary>
        public bool ValidCurrency { get; set; } = true;
        /// <summary>
        /// 校验币种id
        /// </summary>
        public int ValidCid { get; set; } = 1;


        /// <summary>
        /// 开启往来单位校验
        /// </summary>
        public bool CheckBtype { get; set; } = true;
        /// <summary>
        /// 开启部门校验
        /// </summary>
        public bool CheckDepartment { get; set; } = true;
        /// <summary>
        /// 开启个人校验
        /// </summary>
        public bool CheckEmployee { get; set; } = true;
        /// <summary>
        /// 开启品牌校验
        /// </summary>
        public bool CheckBrand { get; set; } = true;
        /// <summary>
        /// 开启商品校验
        /// </summary>
        public bool CheckPtype { get; set; } = true;
    }
}
