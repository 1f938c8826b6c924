/*
 * Holds a logged-in user's ids, code, full name, admin flag as text, and their database name and
 * connection string.
 */
using System;
namespace Ac.Model.System
{
	[Serializable]
	public class LoginUserModel
	{
		public int UserID { get; set; }
		public string UserTypeId { get; set; }
		public int SID { get; set; }
		public int StypeId { get; set; }
		public string IsAdmin { get; set; }
		public string UserCode { get; set; }
		public string FullName { get; set; }
		public string DataBase { get; set; }
		public string ConnectionString { get; set; }
		public int AccountID { get; set; }
	}
}
