/*
 * Carries an ordering number and two dates; nothing checks that BeginDate precedes EndDate.
 */
namespace TelriDor.Web.BillPublicService.Costing
{
	using System;

	public class BillTimeSlice
	{
		public long ShowOrder;
		public DateTime BeginDate;
		public DateTime EndDate;
	}
}
