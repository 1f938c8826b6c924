/*
 * Holds one decimal rate against an integer cid, for serialization.
 */
using System;
namespace Ac.Model.FinanceProcess
{
	[Serializable]
	public class EndPeriodAdjustRateDto
	{
		public int cid { get; set; }
		public decimal rate { get; set; }
	}
}
