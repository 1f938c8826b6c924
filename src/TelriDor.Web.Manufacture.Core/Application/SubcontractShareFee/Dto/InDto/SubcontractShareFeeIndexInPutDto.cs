using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Validator;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.InDto
{
    /// <summary>
    /// 委外表单引入
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    [Validator(typeof(SubcontractShareFeeInputDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SubcontractShareFeeIndexInPutDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// 单据号
        /// </summary>
        public string  BillCode{ get; set;}
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 审核人名称
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        ///<summary>
        ///币别Id
        ///</summary>  
        public int SID { get; set;}
        ///<summary>
        ///币别名称
        ///</summary>  
        public string SFullName { get; set;}
        ///<summary>
        ///部门Id
        ///</summary>  
        public int DID { get; set;}
        ///<summary>
        ///部门名称
        ///</summary>  
        public string DFullName { get; set;}
        ///<summary>
        ///经手人Id
        ///</summary>  
        public int EID { get; set;}
        ///<summary>
        ///经手人名称
        ///</summary>  
        public string EFullName { get; set;}
        ///<summary>
        ///备注
        ///</summary>  
        public string Comment { get; set;}
        ///<summary>
        ///外销说明
        ///</summary>  
        public string Explain { get; set;}
        ///<summary>
        ///关联附件Id列表
        ///</summary>  
        public string FileIDList { get; set;}
        /// <summary>
        /// 登记客户
        /// </summary>
        public int  BID { get; set; }//外键主表客户表的Id
       /// <summary>
       /// 登记客户经办人
       /// </summary>
        public int  DealBID { get; set; }//登记客户经办人
       /// <summary>
       /// 币别
       /// </summary>
        public int CID { get; set; }//币别
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }//汇率
       /// <summary>
       /// 数量
       /// </summary>
        public decimal TotalQty { get; set; }//总数量
       /// <summary>
       /// 审核状态
       /// </summary>
        public int IfAudit { get; set; }//审核状态
        /// <summary>
        /// 单据导入类型
        /// </summary>
        public int ImportType { get; set; }//内部引入或是外部导入
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillTime { get; set; }//单据日期
        /// <summary>
        /// 最后修改日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }//最后修改日期
        /// <summary>
        /// 复核日期
        /// </summary>
        public DateTime CheckTime { get; set; }//复核日期               
        /// <summary>
        /// 出库日期
        /// </summary>
        public DateTime PostTime { get; set; }//出库日期
        /// <summary>
        /// 记帐人
        /// </summary>
        public int Poster { get; set; }//记帐人        
        /// <summary>
        /// 出库清单Id
        /// </summary>
        public int KOutID { get; set; }//出库清单
        /// <summary>
        /// 入库清单Id
        /// </summary>
        public int KInID { get; set; }//入库清单
        /// <summary>
        /// 本位币金额合计
        /// </summary>
        public decimal TotalMoney { get; set; }//总金额
        /// <summary>
        /// 外币金额合计
        /// </summary>
        public decimal NTotalMoney { get; set; }//本位币合计
        /// <summary>
        /// 期间
        /// </summary>
        public int Period { get; set; }//期间
        /// <summary>
        /// 是否导入的期初单据
        /// </summary>
        public bool IfYearBill { get; set; }//期初单据     
        /// <summary>
        /// 初始化单据
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 红字
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 结算金额合计
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// 结算金额合计[本位币]
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// 供应商合单
        /// </summary>
        public int IfMulAccount { get; set; }
        /// <summary>
        /// 供应商账单数据的Id
        /// </summary>
        public int AId { get; set; }
        /// <summary>
        /// 结算状态
        /// </summary>
        public int SettleState { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public int SettleStyle { get; set; }
        /// <summary>
        /// 已核销
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 已核销[本位币]
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 初始化已核销
        /// </summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// 初始化已核销[本位币]
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }
        /// <summary>
        /// 预收预付金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 预收预付金额[本位币]
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// 逾期提示天数
        /// </summary>
        public int AlertDay { get; set; }
        /// <summary>
        /// 已对账标识[供应商]
        /// </summary>
        public bool IsCheckAccount { get; set; }
        /// <summary>
        /// 对账次数[供应商]
        /// </summary>
        public int Reconciliation { get; set; }
        /// <summary>
        /// 审核后是否修改过
        /// </summary>
        public bool IsRevisedAfterChecked { get; set; }
        /// <summary>
        /// 领用单是否追加标志
        /// </summary>
        public bool IsAppended { get; set; }
        /// <summary>
        /// 班组号
        /// </summary>
        public int TeamNo { get; set; }
        /// <summary>
        /// 复核人确认
        /// </summary>
        public bool FinanceReview { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public int FinancialAuditor { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }//红字原因
        #region 扩展附加字段定义
        ///<summary>
        ///明细1
        ///</summary>  
        public List<SubcontractShareFeeBillInPutDto> Details { get; set;}
        ///<summary>
        ///明细2
        ///</summary>  
        public List<SubcontractFeeBillInPutDto> FeeDetails { get; set;}
        #endregion
        #region 复杂类型-无来源

        /// <summary>
        /// 自定义页签主表字段
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义页签辅表字段
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        #endregion
    }
}
