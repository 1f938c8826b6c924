/*
 * Caller-side activation input. Version starts at "1.0", and IsSaas and CompanyID go beyond what
 * DogInfoEntity carries.
 */
using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
    public class DogInfoEntity_ActiveDto
    {

		public string DogNumber { get; set; }

		public string RegisteCode { get; set; }

		public string ProductTag { get; set; }

		public string Version { get; set; } = "1.0";

		public string ProductInfo { get; set; }

		public int AccountNumber { get; set; }

		public int IsSaas { get; set; }

		public long CompanyID { get; set; }
    }
}
