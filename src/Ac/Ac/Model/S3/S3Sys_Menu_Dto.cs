/*
 * Describes one menu entry: its ids and parent id, level, display text, order, shortcut, link and
 * icon. All string members except menusource start empty rather than null.
 */
using System;

namespace Ac.Model.S3
{
    [Serializable]
    public class S3Sys_Menu_Dto
    {
        public int ID { get; set; }
        public long MenuID { get; set; }
        public long ParentID { get; set; }
        public bool IsParent { get; set; }
        public int leveal { get; set; }
        public string Caption { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public int Tabord { get; set; }
        /// <summary>
        /// LimitID starts at -1 rather than 0 when it is not assigned.
        /// </summary>
        public int LimitID { get; set; } = -1;
        public string ShortCut { get; set; } = string.Empty;
        public int IsGroup { get; set; }
        public int OpenType { get; set; }
        public string WebUrl { get; set; } = string.Empty;

        public int BillType { get; set; }

        public string IconClass { get; set; } = "";

        public string menusource { get; set; }
    }
}
