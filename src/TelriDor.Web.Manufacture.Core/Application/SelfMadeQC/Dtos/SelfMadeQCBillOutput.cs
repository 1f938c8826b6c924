using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models;
using AutoMapper;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos
{
    /// <summary>
    /// 并新增质检单主表返回值。
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeQCBillOutput : BillBase_IndexModel, INewBillResponse
    {
        /// <summary>
        /// 报检依据单据ID。
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 反审核时是否已被发货质检单关联
        /// </summary>
        public bool IsRejectBillRefer { get; set; }


        /// <summary>
        /// 供应商Id。
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 职员Id。
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 部门Id。
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 仓库Id。
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 仓库Fullname。
        /// </summary>
        public string WFullName { get; set; }
        /// <summary>
        /// 是否审核。
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 质检单明细表。
        /// </summary>
        public List<QCBillDetail> Details { get; set; }
        /// <summary>
        /// 不合格原因明细表。
        /// </summary>
        public List<QCFailBillDetail> QCFailDetails { get; set; }
        /// <summary>
        /// 质检项目明细表。
        /// </summary>
        public List<QCItemsDetail> QCItemsDetails { get; set; }
        /// <summary>
        /// 档案类型。
        /// </summary>
        public int GridType { get; set; }
        /// <summary>
        /// 职员Fullname。
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门Fullname。
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 供应商Fullname。
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 是否草稿。
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 审核人姓名。
        /// </summary>
        public string AuditorName { get; set; }
        /// <summary>
        /// 是否从已存在单据引用。
        /// </summary>
        public bool IsBillRefer { get; set; } = false;
        /// <summary>
        /// 导入类型。
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// Explicit interface implementation: these four members are reachable only through an
        /// INewBillResponse reference, and each reads and writes the inherited base property, so
        /// both views share one stored value and never drift apart.
        /// </summary>
        string INewBillResponse.BillCode { get => base.BillCode; set => base.BillCode = value; }
        /// <summary>
        /// BillDate travels as a string here, the same type the base property uses, so no date
        /// parsing or formatting happens when going through the interface.
        /// </summary>
        string INewBillResponse.BillDate { get => base.BillDate; set => base.BillDate = value; }
        /// <summary>
        /// Setting BillType through the interface changes the bill's own BillType, because no
        /// separate copy is kept.
        /// </summary>
        BillType INewBillResponse.BillType { get => base.BillType; set => base.BillType = value; }
        /// <summary>
        /// BillNumberID is a long on both sides, matching the long FromBillNumberID and
        /// DispatchBillNumberID fields on the detail rows.
        /// </summary>
        long INewBillResponse.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }
    }
}
