using System;
using Ac.Model.Enum;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1448-固定资产期初数据-固定资产卡片Ac_Bill_Asset_Entry_Index_Dto
    /// </summary>
    [Serializable]
    public class Ac_Bill_Asset_Entry_Index_Dto
    {
        public long Id { get; set; }
        /// <summary>
        /// 单据状态 [是否已经过账]
        /// </summary>
        public byte BillState { get; set; }
        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 职员编号
        /// </summary>
        public int EId { get; set; }
        /// <summary>
        /// 部门编号
        /// </summary>
        public int DId { get; set; }
        /// <summary>
        /// 录入日期
        /// </summary>
        public DateTime PostingDate { get; set; }
        /// <summary>
        /// 付款方式编号
        /// </summary>
        public int PayAid { get; set; }
        /// <summary>
        /// 结算方式编号
        /// </summary>
        public int SettlementId { get; set; }
        /// <summary>
        /// 0收入 1支出 1应付票据2应付欠票
        /// </summary>
        public int BusinessType { get; set; }
        /// <summary>
        /// Unlike ModifyDate and BookDate, CreateDate is not nullable, so a Dto built without it
        /// holds DateTime.MinValue.
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 录入修改日期
        /// </summary>
        public DateTime? ModifyDate { get; set; }
        /// <summary>
        /// 录入修改日期
        /// </summary>
        public string ModifyDateStr
        {
            get
            {
                // The "?." returns null when ModifyDate has no value, so the screen shows a blank
                // rather than a default date. Example: 2023-05-01 14:30:00 displays as "2023-05-01
                // 14:30:00".
                return this.ModifyDate?.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 过账日期
        /// </summary>
        public DateTime? BookDate { get; set; }
        /// <summary>
        /// 过账日期
        /// </summary>
        public string BookDateStr
        {
            get
            {
                // BookDate stays null until the card is posted; this getter then returns null, not
                // an empty string.
                return this.BookDate?.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// The display names further down (CreateName, ModifyName, BookName) match these ids but
        /// are not set from them here.
        /// </summary>
        public int CreateId { get; set; }
        public int ModifyId { get; set; }
        public int BookId { get; set; }
        public string Comment { get; set; }
        public decimal OriginalTotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal SettlementTotal { get; set; }

        /// <summary>
        /// 所属部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 经办人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 付款方式名称
        /// </summary>
        public string PayFullName { get; set; }

        /// <summary>
        /// 结算方式名称
        /// </summary>
        public string SettlementFullName { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string CreateName { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ModifyName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string BookName { get; set; }

        /// <summary>
        /// 凭证编号
        /// </summary>
        public int VoucherNo { get; set; }

        /// <summary>
        /// 凭证Id
        /// </summary>
        public long VoucherId { get; set; }

        /// <summary>
        /// 参与核算
        /// </summary>
        public bool IsJoinBusiness { get; set; }

        /// <summary>
        /// 客户判断类型
        /// </summary>
        public bool CheckBtype { get; set; }

        /// <summary>
        /// 部门是否核算
        /// </summary>
        public bool CheckDepartment { get; set; }

        /// <summary>
        /// 职员是否核算
        /// </summary>
        public bool CheckEmployee { get; set; }
    }
}
