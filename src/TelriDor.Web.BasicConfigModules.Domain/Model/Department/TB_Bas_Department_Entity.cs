/*
 * Defines the department aggregate root. It holds tree fields (parent ID, level, child counts),
 * name and contact fields, and a nested object for user-defined values.
 */
using TelriDor.Web.BasicConfigModules.Domain.BaseModel;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Department
{
    /// <summary>
    /// 部门(Bas_Department): Id is the DID; the columns DepartmentRepository reads and Gp_InsertD/Gp_UpdateD take
    /// </summary>
    public class TB_Bas_Department_Entity : AggregateRoot
    {
        public string Typeid { get; set; }
        public string Parid { get; set; }
        public int Level { get; set; }
        public int Sonnum { get; set; }
        public int Soncount { get; set; }
        public string Usercode { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public bool Deleted { get; set; }
        public string Tel { get; set; }
        public string LinkMan { get; set; }
        public string Fax { get; set; }
        public string PyCode { get; set; }
        public bool WdSyncFlag { get; set; }
        public int ImportType { get; set; }
        /// <summary>
        /// An ordinary auto-property, so it is null until the loading or building code assigns it.
        /// </summary>
        public CustomValueEntity CustomData { get; set; }
    }
}
