/*
 * Defines the serializable output shapes for the self-made completion fee-sharing bill. The index
 * object inherits the shared bill header model and carries two grids: Details, one row per
 * product, and FeeDetails, one row per fee category. Every class is marked
 * EntityClass(LowerCaseKey = true) and extends a common bill base model, so these properties sit
 * beside the shared bill fields. The validator names grid columns with lower-case keys such as
 * "typename" and "directlabour", which match these property names.
 */
#region
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

#endregion

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.OutDto
{
	/// <summary>
	///     自制完工分摊费用单明细表  OutDto
	/// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeFeeBillOutputDto : BillBase_DetailsModel
    {
        public int BillType { get; set; }
        public int Aid { get; set; }
        public string AFullName { get; set; }
        public string AUserCode { get; set; }
        public string TypeName { get; set; }
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public string Remarks { get; set; }
        public int Sid { get; set; }
        public int Bid { get; set; }
        public string BFullName { get; set; }
        /// <summary>
        /// Draft and RedWord are integers on both detail row types, while the index output below
        /// carries Draft as a bool.
        /// </summary>
        public int Draft { get; set; }
        public int RedWord { get; set; }
        /// <summary>
        /// On the input side, the validator pairs FeeType values 1 to 4 with the DirectLabour,
        /// AidedProduction, FatoryBurden and OtherFee columns of the product rows.
        /// </summary>
        public int FeeType { get; set; }
    }
    /// <summary>
    /// A product row of the bill. It holds the task and receive-bill references, the fixed and
    /// actual time and the quantity, followed by the cost columns.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeShareFeeBillOutputDto:BillBase_DetailsModel
    {
        public int BillType { get; set; }
        public int Wid { get; set; }
        public string WFullName { get; set; }
        public string TaskBillCode { get; set; }
        public int TaskBillType { get; set; }
        public long TaskBillNumberId { get; set; }
        public int SelfMadeType { get; set; }
        public long ReceiveBillNumberId { get; set; }
        public int ReceiveBillType { get; set; }
        public int ReceiveBillId { get; set; }
        public string ReceiveBillCode { get; set; }
        public int Pid { get; set; }
        public string PFullName { get; set; }
        /// <summary>
        ///编码
        /// </summary>
        public string PUserCode { get; set; }
        public decimal FixedTime { get; set; }
        public decimal ActualTime { get; set; }
        public decimal Qty { get; set; }
        /// <summary>
        /// These cost columns are the per-row shares. On input, the sum of each column over all
        /// rows must equal the matching FeeType total in the fee grid.
        /// </summary>
        public decimal DirectMaterial { get; set; }
        public decimal DirectLabour { get; set; }
        public decimal AidedProduction { get; set; }
        public decimal FatoryBurden { get; set; }
        public decimal OtherFee { get; set; }
        public decimal Fee { get; set; }
        public int Draft { get; set; }
        public int RedWord { get; set; }
        public string Remarks { get; set; }
    }

	/// <summary>
	///     自制完工分摊费用单  IndexOutDto
	/// </summary>
	[Serializable]
	[EntityClass(LowerCaseKey = true)]
	public class SelfMadeShareFeeIndexOutputDto : BillBase_IndexModel, INewBillResponse, IBillIndexAgreeOn
	{
		public int GridType { get; set; }
		public int SID { get; set; }
		public int EID { get; set; }
		public string EFullName { get; set; }
		public int WithFile { get; set; }
		public int CId { get; set; }
		public decimal TotalQty { get; set; }
		public int IfAudit { get; set; }
	    public int ImportType { get; set; }

	    public decimal TotalMoney { get; set; }
        public bool Draft { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public string SFullName { get; set; }

        public int RedWord { get; set; }
        public int Period { get; set; }

        /// <summary>
        /// Details and FeeDetails mirror the two grids of the input DTO, so the same rows can be
        /// loaded back into the editor.
        /// </summary>
        public List<SelfMadeShareFeeBillOutputDto> Details { get; set; }
        public List<SelfMadeFeeBillOutputDto> FeeDetails { get; set; }
  }
}
