/*
 * Shapes the payload returned when a self-made ticket bill is loaded: base index fields, the
 * detail rows in details, user-defined header and detail data, and audit fields, with no logic of
 * its own.
 */
using Ajax = Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.LoadBill
{
    [Ajax.EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class SelfMadeTicketBillIndex_LoadBillDto : BillBase_IndexModel, INewBillResponse
    {
        /// <summary>
        /// Stays null unless assigned, so an instance built without rows has no list at all.
        /// </summary>
        public List<SelfMadeTicketBillDetail_LoadBillDto> details { set; get; }

        #region 关于用户自定义

        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        #endregion

        public int GridType { get; set; }

        public bool Draft { get; set; }

        public int WithFile { get; set; }

        public int SID { get; set; }
        public string SFullName { get; set; }

        public int EID { get; set; }
        public string EFullName { get; set; }

        public int DID { get; set; }
        public string DFullName { get; set; }

        public int IfAudit { get; set; }

        public int Auditor { set; get; }
        //审核员
        public string AuditorName { set; get; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? AuditTime { set; get; }

        public int ImportType { get; set; }

        /// <summary>
        /// Defaults to 1, unlike the other int fields, which start at 0, so a response that never
        /// sets it reports 1.
        /// </summary>
        public int IfConcessionReport { get; set; } = 1;
        public bool IfExistAuditProcess { get; set; }
    }
}
