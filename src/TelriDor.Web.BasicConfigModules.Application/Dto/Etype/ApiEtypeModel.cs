/*
 * Describes an employee record as returned to API callers. It holds tree position (Typeid, Parid,
 * Level, Sonnum, Soncount), the DID and SID ids, contact and personal details, and numeric limits
 * and rates. It has no mapping or validator attribute; SaveEtypeInput carries the same fields for
 * saving but types some of them differently.
 */
using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Etype
{
    [EntityClass(LowerCaseKey = true)]
    public class ApiEtypeModel
    {
        public int Id { get; set; }

        public int EID { get; set; }

        public string Typeid { get; set; }

        public string Parid { get; set; }

        /// <summary>
        /// Level is a byte, so it ranges from 0 to 255, unlike the int Level of the department
        /// models.
        /// </summary>
        public byte Level { get; set; }

        public int Soncount { get; set; }

        public int Sonnum { get; set; }

        public string FullName { get; set; }

        public string Name { get; set; }

        public string UserCode { get; set; }

        public int DID { get; set; }

        public int SID { get; set; }

        public string PyCode { get; set; }

        public bool Deleted { get; set; }

        public bool WithPic { get; set; }

        public string Tel { get; set; }

        public string Address { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Sex and Marriage are strings here, while SaveEtypeInput holds them as bool and byte, so
        /// the two types disagree on these fields.
        /// </summary>
        public string Sex { get; set; }

        public string Nation { get; set; }

        public string Knowledge { get; set; }

        public string Blood { get; set; }

        public string Health { get; set; }

        public string IDcard { get; set; }

        /// <summary>
        /// Nullable, so a missing birthday stays null instead of DateTime.MinValue; JobTime works
        /// the same way.
        /// </summary>
        public DateTime? Birthday { get; set; }

        public string Marriage { get; set; }

        public string Job { get; set; }

        public string Job2 { get; set; }

        public DateTime? JobTime { get; set; }

        public string Tel2 { get; set; }

        public string Mob { get; set; }

        public string Mail { get; set; }

        public string Political { get; set; }

        public string Nat_place { get; set; }

        public string College { get; set; }

        public string For_language { get; set; }

        public string Reg_place { get; set; }

        public string Com_level { get; set; }

        public double Weight { get; set; }

        public double Stature { get; set; }

        public string Fam_status { get; set; }

        public string Informer { get; set; }

        public string Speciality { get; set; }

        public string For_lan_level { get; set; }

        public string PostCode { get; set; }

        public string Email { get; set; }

        public string QQ { get; set; }

        public string Msn { get; set; }

        public string Blog { get; set; }

        public string MBlog { get; set; }

        /// <summary>
        /// MaxPre and TichengRate may be null, whereas BuyerMinvalue and SaleMinvalue default to 0
        /// when unset.
        /// </summary>
        public double? MaxPre { get; set; }

        public double? TichengRate { get; set; }

        public double BuyerMinvalue { get; set; }

        public double SaleMinvalue { get; set; }

        public int Imgrandom { get; set; }
    }
}
