/*
 * Holds the parameters of a simple selector page as plain auto-properties with no logic; the
 * constructor is empty, so every member starts at its type default: null strings, zero ints and
 * false bools.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
	[Serializable]
	public class PTypeSimpleSelectorPageParam : PageBaseParams
	{
		public PTypeSimpleSelectorPageParam()
		{
		}

		public string ParId { get; set; }

		public BillType BillType { get; set; }

		public int Kid { get; set; }

		public string BillDate { get; set; }

		public int Eid { get; set; }

		public string DFullName { get; set; }

		public string VipCardCode { get; set; }

		public int InOrOut { get; set; }

		public string UserCode { get; set; }

		public string FullName { get; set; }

		public string EntryCode { get; set; }

		public string Area { get; set; }

		public string Type { get; set; }

		public int Sid { get; set; }

		public string IfType { get; set; }

		public int CargoId { get; set; }

		public int Bid { get; set; }

		public int DealBId { get; set; }

		/// <summary>
		/// Cid is a string here, while most other selector classes type their Cid as an int.
		/// </summary>
		public string Cid { get; set; }

		public int IsShowZero { get; set; }

		public int IsService { get; set; }

		public string IsDesc { get; set; }

		public string OrderData { get; set; }

		public string IsHave { get; set; }

		public string PTypeId { get; set; }

		public string Standard { get; set; }

		public string SelectPtypeCartegory { get; set; }

		public string Mode { get; set; }

		public int IsPopup { get; set; }

		public string SFullName { get; set; }

		public int PriceType { get; set; }

		/// <summary>
		/// IfMult and IsCombination are bools here, whereas PTypeColumnSelectorPageParam types
		/// IsCombination as a string starting at "0", so values can't be copied between the two
		/// without conversion.
		/// </summary>
		public bool IfMult { get; set; }

		public bool IsCombination { get; set; }

		public string Filter { get; set; }

		public string DataField { get; set; }

		public bool AddPtypeVisible { get; set; }
	}
}
