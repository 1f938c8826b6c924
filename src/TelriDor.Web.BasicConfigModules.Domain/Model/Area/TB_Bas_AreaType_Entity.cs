/*
 * Describes one area-type record as an aggregate root, with plain settable properties and a
 * CustomValueEntity that holds user-defined values.
 */
using TelriDor.Web.BasicConfigModules.Domain.BaseModel;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using System;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Area
{
    public class TB_Bas_AreaType_Entity : AggregateRoot
    {
        /// <summary>
        /// The constructor does nothing, so every property starts at its type default.
        /// </summary>
        public TB_Bas_AreaType_Entity()
        {
            
        }
        public Int32 ARID { get; set; }
        public String TypeID { get; set; }
        public String Parid { get; set; }
        public Int32 Level { get; set; }
        public Int32 Sonnum { get; set; }
        public Int32 Soncount { get; set; }
        public String FullName { get; set; }
        public String Name { get; set; }
        public String UserCode { get; set; }
        public String Comment { get; set; }
        public String TEL { get; set; }
        public String LinkMan { get; set; }
        public String Sysflag { get; set; }
        public Boolean Deleted { get; set; }
        public String PyCode { get; set; }
        public Boolean IfCanEdit { get; set; }
        public Boolean IfCanClass { get; set; }
        public Boolean IfCanDel { get; set; }
        public Int32 ImportType { get; set; }
        /// <summary>
        /// Has the same type that RepositoryBase.GetCustomValueDto reads from a table's UD1 to UD50
        /// columns; nothing here fills it, so it stays null until it is assigned.
        /// </summary>
        public CustomValueEntity CustomData { get; set; }
    }
}
