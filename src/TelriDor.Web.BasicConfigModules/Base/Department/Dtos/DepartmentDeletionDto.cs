/*
 * Carries a department deletion request; DeleteTime and UserId default to the current time and the
 * configured user type ID.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Department.Dtos
{
	public class DepartmentDeletionDto
	{
		public List<string> DeletedIds { get; set; }

		public string TypeID { get; set; }

		public int IfDeleteSon { get; set; }

		public DateTime DeleteTime { get; set; } = DateTime.Now;

		public string UserId { get; set; } = TelriDor.Web.Config.UserInfoSetting.UserTypeID;
	}
}
