/*
 * Carries a subcontract stock bill's header when it is loaded: it extends the shared bill index
 * model with detail rows, user-defined header and detail data, and header fields such as totals,
 * posting and audit values. The two bill interfaces are implemented explicitly, and each of those
 * members forwards to the matching base member. So the base model and both interface views read
 * and write one set of values, with no copies to keep in step.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.LoadBill
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractStockBillIndex_LoadBillDto : TelriDor.Web.Models.Bill.BillBase_IndexModel, TelriDor.Web.Core.Billings.INewBillResponse, TelriDor.Web.Models.IBillIndexAgreeOn
    {
        /// <summary>
        /// Sets nothing, so details, UserDefineIndex and UserDefineDetail stay null until assigned;
        /// check them before iterating.
        /// </summary>
        public SubcontractStockBillIndex_LoadBillDto()
        {
        }

        /// <summary>
        /// One entry per detail row of the bill; null rather than empty when never filled.
        /// </summary>
        public List<SubcontractStockBillDetail_LoadBillDto> details { get; set; }

        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        public int GridType { get; set; }

        public bool Draft { get; set; }

        public int RedWord { get; set; }

        public int WithFile { get; set; }

        public int SID { get; set; }

        public String SFullName { get; set; }

        public int BID { get; set; }

        public String BFullName { get; set; }

        public int EID { get; set; }

        public String EFullName { get; set; }

        public int DID { get; set; }

        public String DFullName { get; set; }

        public int OtherInOutType { get; set; }

        public String OtherTypeFullName { get; set; }

        public decimal TotalQty { get; set; }

        public decimal TotalMoney { get; set; }

        public int IfAudit { get; set; }

        public int DealBID { get; set; }

        public String DealBName { get; set; }

        public String RedReason { get; set; }

        public int Period { get; set; }

        public int Poster { get; set; }

        public String PosterName { get; set; }

        /// <summary>
        /// Nullable, unlike CreateDate, so a bill that has no post time holds null here.
        /// </summary>
        public DateTime? PostTime { get; set; }

        public int PrePriceNum { get; set; }

        public int ImportType { get; set; }

        /// <summary>
        /// Forwards to base storage: setting BillCode to "X" through an INewBillResponse reference
        /// makes base.BillCode and the IBillIndexAgreeOn view both return "X".
        /// </summary>
        string INewBillResponse.BillCode { get => base.BillCode; set => base.BillCode = value; }
        string INewBillResponse.BillDate { get => base.BillDate; set => base.BillDate = value; }
        Models.BillType INewBillResponse.BillType { get => base.BillType; set => base.BillType = value; }
        long INewBillResponse.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }

        /// <summary>
        /// Covers the same four identity members as INewBillResponse plus maker, reviser and
        /// creation date, all backed by the same base members.
        /// </summary>
        string Models.IBillIndexAgreeOn.BillCode { get => base.BillCode; set => base.BillCode = value; }
        string Models.IBillIndexAgreeOn.BillDate { get => base.BillDate; set => base.BillDate = value; }
        Models.BillType Models.IBillIndexAgreeOn.BillType { get => base.BillType; set => base.BillType = value; }
        long Models.IBillIndexAgreeOn.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }
        int Models.IBillIndexAgreeOn.Maker { get => base.Maker; set => base.Maker = value; }
        string Models.IBillIndexAgreeOn.MakerName { get => base.MakerName; set => base.MakerName = value; }
        int Models.IBillIndexAgreeOn.Reviser { get => base.Reviser; set => base.Reviser = value; }
        string Models.IBillIndexAgreeOn.ReviserName { get => base.ReviserName; set => base.ReviserName = value; }
        DateTime Models.IBillIndexAgreeOn.CreateDate { get => base.CreateDate; set => base.CreateDate = value; }
    }
}
