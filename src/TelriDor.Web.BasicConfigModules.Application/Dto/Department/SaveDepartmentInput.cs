/*
 * Carries a department create or update request. The Validator attribute routes it to
 * DepartmentValidator, which requires FullName and Usercode. When Id is above zero, that validator
 * also requires an existing department that is not stopped.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Application.Dto.Department.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Department;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Department
{
    [CreateMapTo(typeof(TB_Bas_Department_Entity))]
    [Validator(typeof(DepartmentValidator))]
    public class SaveDepartmentInput : BillEntityDto
    {
        /// <summary>
        /// Zero or negative means a new department: BaseInfoCheck returns early and looks nothing
        /// up.
        /// </summary>
        public int Id { get; set; }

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

        /// <summary>
        /// Holds the entity type itself, not CustomValueDto.
        /// </summary>
        public CustomValueEntity CustomData { get; set; }

        /// <summary>
        /// DepartmentValidator reads none of ImportType, intPageNo or intPageSize.
        /// </summary>
        public int ImportType { get; set; }


        public int intPageNo { get; set; }


        public int intPageSize { get; set; }
    }
}
