/*
 * Carries one procedure record: tree position, codes and names, work group, workshop and equipment
 * links, pay and hour figures, and an attached block of custom fields.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup;
using System;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.Procedure
{
    /// <summary>
    /// LowerCaseKey is set on the attribute, so keys for this class are handled in lower case when
    /// it is used as an entity.
    /// </summary>
    [EntityClassAttribute(LowerCaseKey = true)]
    [Serializable]
    public class ProcedureDto
    {
        public int Type { get; set; } 
        public int ProcedureID { get; set; } 
        public string TypeID { get; set; } 
        public int Level { get; set; } 
        public string ParID { get; set; } 
        public int SonCount { get; set; } 
        public int SonNum { get; set; } 
        public string UserCode { get; set; } 
        public string FullName { get; set; } 
        public int SID { get; set; } 
        public string Remarks { get; set; } 
        public int ImportType { get; set; } 
        public string Name { get; set; } 
        public string PyCode { get; set; } 
        public DateTime? CreateTime { get; set; } 
        public int WorkGroupID { get; set; } 
        public int WID { get; set; } 
        public int EquipmentID { get; set; } 
        /// <summary>
        /// The pay and hour figures are nullable, so an absent value stays null instead of becoming
        /// 0 like the int fields do.
        /// </summary>
        public decimal? Salary { get; set; } 
        public decimal? SalaryHor { get; set; } 
        public decimal? PrepareHours { get; set; } 
        public decimal? StandardHours { get; set; } 
        public int PricingType { get; set; } 
        /// <summary>
        /// This uses the work group's custom-field type, so procedures carry the same shape of
        /// custom data as work groups.
        /// </summary>
        public WorkGroupDefine CustomData { get; set; }
    }
}
