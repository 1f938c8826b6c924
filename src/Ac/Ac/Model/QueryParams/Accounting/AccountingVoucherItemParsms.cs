using Models;
using System;

namespace Ac.Model.QueryParams.Accounting
{
    /// <summary>
    ///     凭证分录编辑查询参数
    /// </summary>
    [Serializable]
    public class AccountingVoucherItemParsms : Ac_Bill_Voucher_Item_Dto
    {
        /// <summary>
        /// 户码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        ///     方向
        /// </summary>
        public bool Direction { get; set; }

        /// <summary>
        ///     是否有外币
        /// </summary>
        public bool ValidCurrency { get; set; }

        /// <summary>
        ///     科目币种类型
        /// </summary>
        public int ValidCid { get; set; }

        /// <summary>
        ///     是否有数量
        /// </summary>
        public bool ValidQty { get; set; }

        /// <summary>
        ///     往来单位
        /// </summary>
        public bool CheckBtype { get; set; }

        /// <summary>
        ///     部门
        /// </summary>
        public bool CheckDepartment { get; set; }

        /// <summary>
        ///     职员
        /// </summary>
        public bool CheckEmployee { get; set; }

        /// <summary>
        ///     仓库
        /// </summary>
        public bool CheckStock { get; set; }

        /// <summary>
        ///     品牌
        /// </summary>
        public bool CheckBrand { get; set; }

        /// <summary>
        ///     项目
        /// </summary>
        public bool CheckProject { get; set; }

        /// <summary>
        ///     供应商
        /// </summary>
        public bool CheckStype { get; set; }

        /// <summary>
        ///     商品
        /// </summary>
        public bool CheckPtype { get; set; }

        /// <summary>
        ///     会计凭证模式:是否已设置摘要
        /// </summary>
        public bool ValidContent { get; set; }

        /// <summary>
        ///     外币可编辑
        /// </summary>
        public bool EditCurrency { get; set; }

        /// <summary>
        ///     单位可编辑
        /// </summary>
        public bool EditUnit { get; set; }

        /// <summary>
        ///     表格行类型 2表示系统分割行标记
        /// </summary>
        public int RowType { get; set; }

        /// <summary>
        ///     含未记账凭证
        /// </summary>
        public bool IncludeUnbookkeptVouchers { get; set; }
    }
}
