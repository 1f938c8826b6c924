/*
 * Holds two decimal opening totals, IniTotal and IniTotalY, for one Bid and AcType.
 */
using System;
namespace Ac.Model.System.Manage.Finance
{
	[Serializable]
	public class FinanceInitBtypeTotalDb
	{
		public int Bid { get; set; }
		public int AcType { get; set; }
		public decimal IniTotal { get; set; }
		public decimal IniTotalY { get; set; }
	}
}
