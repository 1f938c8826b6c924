using System;
using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
    #region 运费分摊单据-查看
     
    // <summary>
    /// 运费分摊单据实体-查看
    /// </summary>
    public class BuyExpenseDistributionBillOutputEntity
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
        /// 币种
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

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
        /// These have no summary. The header query fills them by column name.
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

        /// <summary>
        /// Also filled by column name from the header query.
        /// </summary>
        public DateTime BillTime { get; set; }

        //查询结果集 多记录集

        public List<BuyExpenseDistributionBillFeeDetailOutputEntity> detailsin { get; set; }

        /// <summary>
        /// Purchase rows, filled in LoadBill from a separate query.
        /// </summary>
        public List<BuyExpenseDistributionBillBuyOrDerDetailOutputEntity> detailsout { get; set; }


        /// <summary>
        /// 单据自定义索引实体
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 单据自定义表体实体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

    }
    #endregion

    #region 运费分摊单据-费用明细
    /// <summary>
    /// 运费分摊单据实体-费用明细
    /// </summary>
    public class BuyExpenseDistributionBillFeeDetailOutputEntity
    {
        //表头
                #region 表头

        /// <summary>
        /// 行索引
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据单据行号
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 单据行号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }




        #endregion



        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据号码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 往来单位 BID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 往来单位 BName
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 业务员 FullName
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门 FullName
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 账户 FullName
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// 费用总计
        /// </summary>
        public decimal Total { get; set; }


    }

   
    // <summary>
    /// 运费分摊单据实体-货品明细
    /// </summary>
    public class BuyExpenseDistributionBillBuyOrDerDetailOutputEntity
    {
        //表头
        #region 表头

        /// <summary>
        /// 行索引
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据单据行号
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 单据行号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 分摊运费
        /// </summary>
        public decimal ShareFee { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }

        #endregion

 

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据号码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        ///货品 ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        ///货品 CostingMethod
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        ///货品 UserCode
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        ///货品 FullName
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        ///货品 Unit
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal BillTotal { get; set; }

    }

    #endregion

}
