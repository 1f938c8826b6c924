namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    /// <summary>
    /// 校验信息类型
    /// </summary>
    public enum BillDetailState
    {
        /// <summary>
        /// 旧版本正常逻辑保存时走的逻辑
        /// </summary>
        OldState =1,
        
        /// <summary>
        /// 付款条件点击自动生成时修改的单据
        /// </summary>
        PaymentByPType =2,

        /// <summary>
        /// 采购发票调用生成过程中修改的单据
        /// </summary>
        CalledByBuyInvoice =3,

        /// <summary>
        /// 采购退货调用生成过程中修改的单据
        /// </summary>
        CalledByBuyBack =4,

        /// <summary>
        /// 采购调拨调用生成过程中修改的单据
        /// </summary>
        CalledByBuyExChange =5,

        /// <summary>
        /// 下推
        /// </summary>
        FromBuyBill =6,

        /// <summary>
        /// 销售发票
        /// </summary>
        CalledBySaleInvoice = 7,
 
        /// <summary>
        /// 销售退换货
        /// </summary>
        CalledBySaleBack =8,

        /// <summary>
        /// 销售调拨
        /// </summary>
        CalledBySaleExChange =9,

        /// <summary>
        /// 促销方式
        /// </summary>
        Promo = 10,

        /// <summary>
        /// 价格方式
        /// </summary>
        HighPrice =11,

        /// <summary>
        /// 下推销售通知单
        /// </summary>
        FromSale =12,

        /// <summary>
        /// 采购收货单
        /// </summary>
        CalledByBuyReceipt = 13,

        /// <summary>
        /// 采购交退单
        /// </summary>
        CalledByAppraisalBack = 14,

        /// <summary>
        /// 销售交货发票
        /// </summary>
        CalledBySaleReceipt=15,

        /// <summary>
        /// 销售出货退回单
        /// </summary>
        CalledBySendBack =16
    }
    /// <summary>
    /// Shared validation steps run on each document; IsPreSaveCheck marks a check made before
    /// saving.
    /// </summary>
    public interface IDomainValidator
    {
        /// <summary>
        /// Runs the whole validation, which presumably covers the index, detail and end checks
        /// declared below.
        /// </summary>
        void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck);

        void CheckBillIndex(bool IsCruxDataModify);

        void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck);

        void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck);

        /// <summary>
        /// Validates the header before it is saved.
        /// </summary>
        void BeforeSaveIndexValidate();

        /// <summary>
        /// Validation run at approval time.
        /// </summary>
        void PassProcessValidation();
    }
}
