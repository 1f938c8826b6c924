/*
 * Plain property bag with no logic. OrderBillDto gathers instances in AcItemDetails, and the long
 * BillNumberID and int AID here use the same names and types as on the header.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// Dto for  订货单费用单表
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class OrderAcItemsDto
	{		
		public int ID { get; set; }	
		public long  BillNumberID { get; set; }	
		public int AID { get; set; }	
		public string UserCode { get; set; }	
		public string OrderBillCode { get; set; }	
		public string FullName { get; set; }	
		public decimal  TotalInMoney { get; set; }	
		public decimal  NTotalInMoney { get; set; }	
		public string Comment { get; set; }	
	}
}
