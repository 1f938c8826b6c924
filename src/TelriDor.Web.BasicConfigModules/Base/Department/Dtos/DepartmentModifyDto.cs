/*
 * Holds the editable fields of one department together with its custom values. CreateTime and
 * UserId are filled in when the object is created, from the current time and the configured user
 * type ID, unless they are set afterwards. Id and DID are separate integer properties.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;

namespace TelriDor.Web.BasicConfigModules.Base.Department.Dtos
{
    public class DepartmentModifyDto
    {
        public int Id { get; set; }

        public int DID { get; set; }

        public string Typeid { get; set; }

        public string Parid { get; set; }

        public string Usercode { get; set; }

        public string FullName { get; set; }

        public string Name { get; set; }

        public string Comment { get; set; }

        public bool Deleted { get; set; }

        public string Tel { get; set; }

        public string LinkMan { get; set; }

        public string Fax { get; set; }

        public DateTime CreateTime { get; set; } = DateTime.Now;

        public string UserId { get; set; } = Config.UserInfoSetting.UserTypeID;

        public string PyCode { get; set; }

        public CustomValueDto CustomData { get; set; }
    }
}
