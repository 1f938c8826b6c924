/*
 * Carries voucher inputs: bill date as text, type, comment, Aid, full name and an immediate-post
 * flag.
 */
using System;
namespace Ac.Model.FinanceProcess
{
	[Serializable]
	public class EndPeriodAdjustVoucherDto
	{
		public string BillDate { get; set; }
		public int Type { get; set; }
		public string Comment { get; set; }
		public int Aid { get; set; }
		public bool PostImmediately { get; set; }
		public string FullName { get; set; }
	}
}
