using System;
using Ac.Model.Enum;

namespace Ac.Model.Cashier.Bill
{
    /// <summary>
    /// 出纳管理---业务录入---账户明细     数据传输对象    
    /// </summary>
    [Serializable]
    public class Ac_Bill_Cashier_Journal_Dto
    {
        /// <summary>
        /// 主表Id( Ac_Bill_Cashier_Account 的主键ID) 
        /// </summary>
        public long Mid { get; set; }
        /// <summary>
        /// 数据库的ID(表总ID)
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 账户
        /// </summary>
        public long Caid { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 账户日期
        /// </summary>
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 结算日期
        /// </summary>
        public DateTime? SettlementDate { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int CreateId { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int ModifyId { get; set; }
        /// <summary>
        /// 会计科目
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 客商(对方单位)
        /// </summary>
        public int Bid { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int Did { get; set; }

        /// <summary>
        /// 职员
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 借方本币
        /// </summary>
        public decimal BorrowTotal { get; set; }

        /// <summary>
        /// 贷方本币
        /// </summary>
        public decimal LoanTotal { get; set; }

        /// <summary>
        /// 借方原币
        /// </summary>
        public decimal BorrowTotalY { get; set; }

        /// <summary>
        /// 贷方原币
        /// </summary>
        public decimal LoanTotalY { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public long SettlementType { get; set; }

        /// <summary>
        /// 结算方式名称(退货使用字段)
        /// </summary>
        public string SettlementNo { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否生成凭证（Int 1：是、 0：否）
        /// </summary>
        public int IsCreateVoucher { get; set; }

        /// <summary>
        /// 凭证来源  0--》本系统生成  1--》账务系统生成
        /// </summary>
        public int SourceType { get; set; }
        /// <summary>
        /// 凭证关联ID  
        /// </summary>
        public long VoucherId { get; set; }
        /// <summary>
        /// 类型：1--销售  2--采购  3--收款  4--退款 5 收款-出纳/销售整合版（业务管理往来客户）
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 业务单据ID，需要判断billType
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 日记账JournalId  
        /// </summary>
        public long JournalId { get; set; }
        /// <summary>
        /// 表格操作类型
        /// </summary>
        public OperationType OperationType { get; set; }
        #region 备用
        /// <summary>
        /// 账户名称
        /// </summary>
        public string Afullname { get; set; }
        /// <summary>
        /// 客商(对方单位)名称
        /// </summary>
        public string Bfullname { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string Dfullname { get; set; }

        /// <summary>
        /// 经办人
        /// </summary>
        public string Efullname { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public string Acfullname { get; set; }
        /// <summary>
        /// 编辑币种是否有修改权限
        /// </summary>
        public bool EditCurrency { get; set; }
        #region 权限条件 多包的权限条件字段
        /// <summary>
        /// 有效的币种    区分Cid(只让币种切换显示)
        /// </summary>
        public int ValidCid { get; set; }
        #endregion
        #endregion
    }
}
