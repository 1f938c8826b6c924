/*
 * Caller-side input for updating a dog's details; Version starts at "1.0".
 */
using System;

namespace GartaDor.SDK.Entitys
{
	public class UpdateDogInfo_Dto
	{
		public string DogNumber { get; set; }

		public string RegisterCode { get; set; }

		public string ProductTag { get; set; }

		public string Version { get; set; } = "1.0";

		public long CompanyID { get; set; }
	}
}
