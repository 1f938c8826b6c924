/*
 * Carries a batch employee deletion: the ids to delete, who deletes and when, a type id and the
 * IfDeleteSon flag.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Employee.Dtos
{
    public class EmployeeDeleteDto : IDeletion
    {
        public List<int> DeletedIds { get; set; }
        public DateTime DeleteTime { get; set; }
        public string UserId { get; set; }
        public string TypeID { get; set; }
        public string IfDeleteSon { get; set; }
    }
}
