/*
 * Carries a save request for one Sid and Cid: the main opening-value rows, their detail rows, and
 * checkItemIds.
 */
using System;
using System.Collections.Generic;
using Models;
namespace Ac.Model.System.Manage.Finance
{
	[Serializable]
	public class FinanceInitSaveDto
	{
		public int Sid { get; set; }
		public int Cid { get; set; }
		public List<Ac_Bas_Finance_Init_Dto> Main { get; set; }
		public List<Ac_Bas_Finance_Init_Item_Dto> Details { get; set; }
		public int[] checkItemIds { get; set; }
	}
}
