using System;
using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain
{
    /// <summary>
    /// 核销表头实体类
    /// </summary>
    public class ChargeOffBillEntity
    {
        #region  单据头部
        /// <summary>
        /// 业务单据号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 职员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 职员名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 帐套ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 帐套名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 币种ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 币种名称
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 复核人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 复核人名称
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 审核人名称
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后更改时间时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 复核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        #region 金额属性
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 外币总金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 折扣金
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 外币折扣金
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        #endregion
        /// <summary>
        /// 核销单位ID
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 发生额合计
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 外币发生额合计
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 核销额合计
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 外币核销额合计
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
       
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红冲原因--旧框架无
        /// </summary>
        public string RedReason { get; set; }        
       
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审批状态
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 红冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否年度报表
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 是否初始化
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 是否止付
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 核销方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 核销状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 来源类型
        /// </summary>
        public int ImportType { get; set; }
        #region 批量生成信息
        /// <summary>
        /// 上游业务单据类型
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 上游业务单据ID
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 核销标志
        /// </summary>
        public int WriteOff { get; set; }
        #region 核销时间
        /// <summary>
        /// 核销时间
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        #endregion
        #region 对账单信息
        /// <summary>
        /// 对账单生成
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 客户对账单生成
        /// </summary>
        public int Reconciliation { get; set; }
        #endregion
        /// <summary>
        /// 提前日期
        /// </summary>
        public int AlertDay { get; set; }

        #endregion

        /// <summary>
        /// 单据时间
        /// </summary>
        public DateTime BillTime { get; set; }
        #endregion

        #region 核销详单明细
        /// <summary>
        /// 发生额明细单据实体
        /// </summary>
        public List<ChargeOffBillDetailEntity> Detailsout { get; set; }
        /// <summary>
        /// 核销额明细单据实体
        /// </summary>
        public List<ChargeOffBillDetailTwoEntity> Detailsin { get; set; }
        #endregion

        #region 自定义项
        /// <summary>
        /// 自定义项目表头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义项目表体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 自定义项目表体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefinTwoeDetail { get; set; }
        #endregion
        #region 中文制单附件ID列表
        /// <summary>
        /// 附件ID列表
        /// </summary>
        public string FileIDList { get; set; }
        #endregion
    }

    /// <summary>
    /// 发生额单据实体
    /// </summary>
    public class ChargeOffBillDetailEntity
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 业务单据号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 来源单据号
        /// </summary>
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 核销类型
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 是否核销
        /// </summary>
        public int IsCharged { get; set; }

        #region 金额字段
        /// <summary>
        /// 发生额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 外币发生额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 本位币未核销金额
        /// </summary>
        public decimal UnnCompleteTotal { get; set; }
        #endregion

        #region 界面不显示
        /// <summary>
        /// 组号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 备注--暂时隐藏
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 排序号--暂时隐藏
        /// </summary>
        public int ShowOrder { get; set; }

        #endregion

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 红冲状态
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 单位ID--旧框架核销单子表ID
        /// </summary>
        public int? BID { get; set; }
        /// <summary>
        /// 是否初始化
        /// </summary>
        public bool IsIni { get; set; }
        #region 不显示
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        #endregion

    }

    /// <summary>
    /// 核销额明细
    /// </summary>
    public class ChargeOffBillDetailTwoEntity
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 业务单据号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 来源单据号
        /// </summary>
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 核销类型
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 是否核销
        /// </summary>
        public int IsCharged { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        public int BID { get; set; }

        #region 金额字段
        /// <summary>
        /// Local-currency amount of this line, paired with the foreign-currency NChargeOffTotal
        /// below; keep it on the same basis as the header ChargeOffTotal.
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 本位币核销额
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 外币发生额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        /// <summary>
        /// 外币核销额
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 本位币未核销金额
        /// </summary>
        public decimal UnnCompleteTotal { get; set; }
        #endregion

        #region 界面不显示
        /// <summary>
        /// 组号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 备注--暂时隐藏
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 排序号--暂时隐藏
        /// </summary>
        public int ShowOrder { get; set; }       
       
        #endregion

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 红冲状态
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否初始化
        /// </summary>
        public bool IsIni { get; set; }
        #region 不显示
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        #endregion
    }
}
