/*
 * Describes a department record as returned to API callers. It has the same tree and contact
 * fields as SaveDepartmentInput plus DID, and it drops the custom data, import and paging fields.
 * Unlike the input, it carries no mapping or validator attribute.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Department;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Department
{
    [EntityClass(LowerCaseKey = true)]
    public class ApiDepartmentModel
    {
        public int Id { get; set; }

        public int DID { get; set; }

        public string Typeid { get; set; }

        public string Parid { get; set; }

        public int Level { get; set; }

        public int Sonnum { get; set; }

        public int Soncount { get; set; }

        public string Usercode { get; set; }

        public string FullName { get; set; }

        public string Name { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// True marks a stopped department, which is the state DepartmentValidator refuses on save.
        /// </summary>
        public bool Deleted { get; set; }

        public string Tel { get; set; }

        public string LinkMan { get; set; }

        public string Fax { get; set; }

        public string PyCode { get; set; }
    }
}
