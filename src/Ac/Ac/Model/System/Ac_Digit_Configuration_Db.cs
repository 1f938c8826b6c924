/*
 * Stores, per type name, a digit count and whether to pad with zeros.
 */
using System;
namespace Ac.Model.System
{
	[Serializable]
	public class Ac_Digit_Configuration_Db
	{
		public string TypeName { get; set; }
		public bool SupplyZero { get; set; }
		public int Digits { get; set; }
	}
}
