/*
 * Has the same fields as Ac_Sys_Menu_Db without the table mapping; Caption and PagePath default to
 * empty text rather than null.
 */
namespace Ac.Model.System.Permission
{
	public class Ac_Sys_Menu_Dto
	{
		public int ID { get; set; }
		public long MenuID { get; set; }
		public long ParentID { get; set; }
		public bool IsParent { get; set; }
		public byte Level { get; set; }
		public int SortId { get; set; }
		public string Caption { get; set; } = string.Empty;
		public string PagePath { get; set; } = string.Empty;
		public byte MenuType { get; set; }
		public short OpenWith { get; set; }
	}
}
