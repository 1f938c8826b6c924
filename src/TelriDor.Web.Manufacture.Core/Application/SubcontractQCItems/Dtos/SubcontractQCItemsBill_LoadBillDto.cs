/*
 * Carries the header of a subcontract quality-check bill back to the client when LoadBill opens or
 * prefills it. LoadBill fills the scalar properties from the first row of the
 * Web_Stat_SubcontractQCItemIndexDraftQuery stored procedure, mapped by column name. It then
 * overwrites PID and assigns Details from a second procedure. The object is also the target onto
 * which custom header columns are bound, so it holds both IDs and display names, such as SFullName
 * beside SID.
 */
using Galbenia.Web.Extensions;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems.Dtos
{
    public class SubcontractQCItemsBill_LoadBillDto : BillBase_IndexModel, INewBillResponse
    {
        /// <summary>
        /// Stays null until LoadBill assigns the detail procedure's rows; with no matching rows it
        /// becomes an empty list, not null, because the result goes through ToList.
        /// </summary>
        public List<SubcontractQCItemsBillDetail_LoadBillDto> Details { get; set; }
        public long PID { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 往来户ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 往来户名称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 质检总数
        /// </summary>
        public decimal TotalQty { get; set; }

        public decimal QualifiedQty { get; set; }

        public decimal QualifiedFloatQty { get; set; }

        public decimal FailQty { get; set; }

        public decimal FailFloatQty { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? AuditTime { get; set; }

        //加载使用
        /// <summary>
        /// 附件ids(拼接)
        /// </summary>
        public string FileIDList { get; set; }


        public bool Draft { get; set; }
        public int Auditor { get; set; }
        public int CheckIndex { get; set; }
        /// <summary>
        /// 源单是否被新单参照
        /// </summary>
        public bool IsBillRefer { get; set; }
        /// <summary>
        /// 是否进入过一次质检(1-true;0-false)
        /// </summary>
        public bool IsQCDone { get; set; }
        /// <summary>
        /// 输入类型，
        /// 0，进入新建页面
        /// 1，其他单据进入新建页面
        /// 2，修改页面
        /// 3，找开单据页面
        /// </summary>
        public int ImportType { get; set; } = -999;
        public int GridType { get; set; }
        /// <summary>
        /// 源单NumberID
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public long FromBillID { get; set; }
        public int WithFile { get; set; }
    }
}
