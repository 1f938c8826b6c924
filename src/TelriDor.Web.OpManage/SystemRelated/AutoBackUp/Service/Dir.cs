/*
 * File-system helpers for backup plans. CreateDir makes the target folder and one subfolder for
 * each database in a comma-separated list. ExistsDir is a plain existence check.
 */
using System;
using System.IO;
using System.Web;

namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Service
{
    public class Dir
    {
        /// <summary>
        /// 为每个数据库创建备份子目录
        /// </summary>
        /// <param name="path"></param>
        /// <param name="dbs"></param>
        public static void CreateDir(string path, string dbs)
        {
            // A missing path or database list means nothing is created.
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(dbs))
            {
                return;
            }
            // One trailing backslash is removed so that the join with a backslash below does not
            // double it.
            if (path.EndsWith("\\"))
            {
                path = path.Substring(0, path.Length - 1);
            }
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Example: path D:\bak\ and dbs A,,B give D:\bak\A and D:\bak\B. The empty entry is
            // skipped, and names are not trimmed.
            foreach (string db in dbs.Split(','))
            {
                if (!string.IsNullOrEmpty(db))
                {
                    if (!Directory.Exists(path + "\\" + db))
                    {
                        Directory.CreateDirectory(path + "\\" + db);
                    }
                }
            }
        }
        public static bool ExistsDir(string path)
        {
            return Directory.Exists(path);
        }
    }
}
