/*
 * Has the same three fields as Ac_Digit_Configuration_Db: type name, digit count, zero padding.
 */
using System;
namespace Ac.Model.System
{
	[Serializable]
	public class Ac_Digit_Configuration_Dto
	{
		public string TypeName { get; set; }
		public bool SupplyZero { get; set; }
		public int Digits { get; set; }
	}
}
