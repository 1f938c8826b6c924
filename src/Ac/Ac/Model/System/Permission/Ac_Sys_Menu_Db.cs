/*
 * SqlSugar entity for table Ac_Sys_Menu: a menu entry linked to its parent through ParentID, with
 * level, sort order, caption, page path and OpenWith.
 */
using SqlSugar;
using System;
namespace Ac.Model.System.Permission
{
	[Serializable]
	[SugarTable("Ac_Sys_Menu")]
	public class Ac_Sys_Menu_Db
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
