/*
 * Response model for a loaded subcontract QC bill. It extends the shared bill index model with
 * header ids and names, audit and draft flags, and the three detail lists. It implements
 * INewBillResponse by forwarding the bill code, date, type and number to the base class.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractQCBillOutput : BillBase_IndexModel, INewBillResponse
    {
        /// <summary>
        ///     导入类型:-999无导入
        ///     0:导入外部销售单
        ///     1:导入出库单
        ///     2:导入内部销售单
        ///     3:导入内部领料单
        ///     4:导入产品销售退库单
        ///     5:导入材料出库退库单
        ///     6:导入一次委外加工单
        ///     7:导入分段委外加工单
        ///     8:导入外协出厂单
        ///     9:导入中间委托入库单
        ///     10:导入委外外协回厂单
        ///     11:导入分段委外入库单
        ///     12:导入产品入库单
        ///     13:导入材料入库单
        ///     15:导入采购申请单
        ///     16:导入采购订单
        ///     17:导入采购入库单
        ///     18:导入采购退货单
        /// </summary>
        public int ImportType { get; set; } = -999;

        public int WithFile { get; set; }

        /// <summary>
        /// 关联退货申请单
        /// </summary>
        public bool IsRejectBillRefer { get; set; }

        public int SID { get; set; }

        /// <summary>
        /// 经手人编号
        /// </summary>
        public int EID { get; set; }

        public int DID { get; set; }

        public int DealBID { get; set; }

        public string DealBName { get; set; }

        public int IfAudit { get; set; }

        /// <summary>
        /// None of the three detail lists has an initializer, so each stays null until it is
        /// assigned.
        /// </summary>
        public List<QCBillDetail> Details { get; set; }

        public List<QCFailBillDetail> QCFailDetails { get; set; }

        public List<QCItemsDetail> QCItemsDetails { get; set; }

        public int GridType { get; set; }

        public string EFullName { get; set; }

        public string DFullName { get; set; }

        public string SFullName { get; set; }

        public bool Draft { get; set; }

        public string AuditorName { get; set; }

        #region 单据参照
        public bool IsBillRefer { get; set; }
        #endregion

        /// <summary>
        /// These explicit implementations route the interface members to the inherited properties.
        /// Reads and writes through INewBillResponse and through the base model therefore see the
        /// same values.
        /// </summary>
        string INewBillResponse.BillCode
        {
            get => base.BillCode;
            set => base.BillCode = value;
        }

        string INewBillResponse.BillDate
        {
            get => base.BillDate;
            set => base.BillDate = value;
        }

        Models.BillType INewBillResponse.BillType
        {
            get => base.BillType;
            set => base.BillType = value;
        }

        /// <summary>
        /// Exposed as long, matching the long BillNumberId used on the save-side detail rows.
        /// </summary>
        long INewBillResponse.BillNumberID
        {
            get => base.BillNumberID;
            set => base.BillNumberID = value;
        }
    }

}
