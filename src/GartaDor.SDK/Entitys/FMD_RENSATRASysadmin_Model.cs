/*
 * Flat record of a dog's licence data for a product. It holds the encrypted register code, token,
 * Aes, Content, Sign and Body strings, along with licence flags and a company ID. ApiVersion
 * defaults to "1.0", ClientVersion to empty, and CreateUtcTime to the UTC time of construction.
 * DogModel is internal.
 */
using GartaDor.SDK.Util;
using System;

namespace GartaDor.SDK.Entitys
{
	[Serializable]
	public class FMD_RENSATRASysadmin_Model
	{
		public int ID { get; set; }

		public string ProductTag { get; set; }

		public string DogNumber { get; set; }

		public string EncryRegisterCode { get; set; }

		public string Token { get; set; }

		public string Aes { get; set; }

		public string Content { get; set; }

		public string Sign { get; set; }

		public string Body { get; set; }

		public int LicenseType { get; set; }

		public string ApiVersion { get; set; } = "1.0";

		public string ClientVersion { get; set; } = "";

		public int IsTryOut { get; set; }

		public long CompanyID { get; set; }

		public int IsOffline { get; set; }

		public DateTime CreateUtcTime { get; set; } = DateTime.UtcNow;

		internal DogInfoModel DogModel { get; set; }
	}
}
