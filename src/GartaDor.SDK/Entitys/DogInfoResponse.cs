/*
 * Reply shared by the verify, activate and update calls, carrying the dog's licence state, its
 * dates and its module list. Sub_Code and Sub_Msg sit alongside the base reply's fields. Only
 * DogModules carries an XML attribute, an array element named DogModules.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
    [Serializable]
	public class DogInfoResponse : AopResponse
	{



		public string ApiVersion { get; set; }

		public string DogNumber { get; set; }

		public string EncryptRegisterCode { get; set; }

		public string Token { get; set; }

		public int AllowUserCount { get; set; }

		public int AccountNumber { get; set; }

		public DateTime ScanCheckDate { get; set; }

		public int ScanDay { get; set; }

		public int IsUser { get; set; }

		public DateTime EndDate { get; set; }

		public DateTime ServerExpiringTime { get; set; }

		public int Sub_Code { get; set; }

		public string Sub_Msg { get; set; }

		public string SaleTime { get; set; }

		public string ProductTag { get; set; }

		public string UseDate { get; set; }

		public int LicenseType { get; set; }

		public int IsStop { get; set; }


        /// <summary>
        /// 模块集合
        /// </summary>
        [XmlArray("DogModules")]
        public List<DogInfoModulesResponse> DogModules { get; set; }

	}
}
