using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain
{
    /// <summary>
    /// Read model for a draft voucher loaded by LoadBill: header fields from the index query plus
    /// detail lines, with names and other display-only fields.
    /// </summary>
    public class AccountCredenceBillOutputEntity
    {
        #region 账务处理主表

        /// <summary>
        /// 单号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据员工编号
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 单据部门编号
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门中文名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 单据账套编号
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 单据币种编号
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 帐期
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 单据摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 单据备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 草稿单
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审批状态
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否核销
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        #region 非实体

        /// <summary>
        /// 币种中文名称
        /// </summary>
        public string Cfullname { get; set; }

        /// <summary>
        /// 币种用户代码
        /// </summary>
        public string CUserCode { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人名称
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 审核人名称
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 单据当前流程节点顺序(用于查看是会计初审和初审后，会计可以修改金额)
        /// </summary>
        public int CheckIndex { get; set; }
        #endregion

        #endregion

        #region 账务处理明细表

        /// <summary>
        /// 账务处理明细表
        /// </summary>
        public List<AccountCredenceBillOutputEntityDetail> Details { get; set; }

        /// <summary>
        /// 用户自定义栏目Index
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }


        /// <summary>
        /// 用户自定义栏目Detail
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        #endregion
    }
}
