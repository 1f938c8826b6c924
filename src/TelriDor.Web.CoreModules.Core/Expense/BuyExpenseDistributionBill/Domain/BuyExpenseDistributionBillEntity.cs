using System;
using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
    #region 运费分摊单据
     
    // <summary>
    /// 运费分摊单据实体
    /// </summary>
    public class BuyExpenseDistributionBillEntity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public Int64 BillNumberId { get; set; } 

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; } 

        /// <summary>
        /// 单据号码
        /// </summary>
        public string BillCode { get; set; } 

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 录单员ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 录单员名称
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
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 创建人工号
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 创建人工名称
        /// </summary>
        public string makername { get; set; } 

        /// <summary>
        /// 更改人工号
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 审核人工号
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 更改人工名称
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 审核人工名称
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 更改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// The service never sets these. Bill state is written from the fields it does read.
        /// </summary>
        public DateTime CheckTime { get; set; }

        public DateTime Posttime { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// Only some of these fields are sent when the header is saved. For example, WriteOff is
        /// sent only on insert.
        /// </summary>
        public string Comment { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        public int IfAudit { get; set; }

        public int RedWord{ get; set; }

        public int ShareMode { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public bool IsRevisedAfterChecked { get; set; }

        public bool IsAppended{ get; set; }

        public DateTime BillTime { get; set; }

        //查询结果集 多记录集

        public List<BuyExpenseDistributionBillFeeDetailEntity> detailsin { get; set; }

        /// <summary>
        /// Purchase rows written to the lower detail table. The service throws if this list is
        /// null, so send an empty list when there are none.
        /// </summary>
        public List<BuyExpenseDistributionBillBuyOrDerDetailEntity> detailsout { get; set; }


        /// <summary>
        /// 单据自定义索引实体
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 单据自定义表体实体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }




        #endregion
    }

}
