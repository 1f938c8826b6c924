/*
 * Holds the editable employee fields sent for a modify operation, covering identity and parent
 * keys, contact, personal, job and limit values, and custom-field data in two forms.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;

namespace TelriDor.Web.BasicConfigModules.Base.Employee.Dtos
{
    public class EmployeeModifyDto
    {
        public DateTime ModifyTime { get; set; }
        public string UserId { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// JobTime and BirthDay are plain strings, so their date format is left to whoever fills
        /// and reads them.
        /// </summary>
        public string JobTime { get; set; }
        /// <summary>
        /// Tichengrate (int) and tichengRate (decimal) are separate properties; setting one does
        /// not set the other.
        /// </summary>
        public int Tichengrate { get; set; }
        /// <summary>
        /// ParID and Parid are likewise two distinct properties with independent values.
        /// </summary>
        public string ParID { get; set; }
        /// <summary>
        /// CostomField holds custom values as a HashObject, while CustomData holds them as a
        /// CustomValueDto; IsHaveCostom is a separate flag set independently of both.
        /// </summary>
        public HashObject CostomField { get; set; }
        public string TypeID { get; set; }
        public int BID { get; set; }
        public string HR { get; set; }
        public string ImaRandom { get; set; }
        public bool IsHaveCostom { get; set; }
        public string Parid { get; set; }
        public string DbName { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Department { get; set; }
        public string Tel { get; set; }
        public string Address { get; set; }
        public string Comment { get; set; }
        public bool Sex { get; set; }
        public string Nation { get; set; }
        public string Knowledge { get; set; }
        public string Blood { get; set; }
        public string Health { get; set; }
        public string IDCard { get; set; }
        public string BirthDay { get; set; }
        public int Marriage { get; set; }
        public string Job { get; set; }
        public string Job2 { get; set; }
        public string Mob { get; set; }
        public string Mail { get; set; }
        public string Political { get; set; }
        public string Nat_place { get; set; }
        public string Tel2 { get; set; }
        public string College { get; set; }
        public string For_language { get; set; }
        public string Reg_place { get; set; }
        public string Com_level { get; set; }
        public decimal Weight { get; set; }
        public decimal Stature { get; set; }
        public string Fam_status { get; set; }
        public string Informer { get; set; }
        public string Speciality { get; set; }
        public string For_lan_level { get; set; }
        public string PostCode { get; set; }
        public int DID { get; set; }
        public string PyCode { get; set; }
        public decimal MaxPre { get; set; }
        public decimal tichengRate { get; set; }
        public int SID { get; set; }
        public string QQ { get; set; }
        public string MSN { get; set; }
        public string Blog { get; set; }
        public string mBlog { get; set; }
        public string Team { get; set; }
        public decimal postion_id { get; set; }
        public decimal personstatus_id { get; set; }
        public string DFullName { get; set; }
        public decimal Saleminvalue { get; set; }
        public decimal Buyerminvalue { get; set; }
        public CustomValueDto CustomData { get; set; }
    }
}
