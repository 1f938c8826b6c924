/*
 * Adds three display columns to a DataTable of person rows and fills them for each row from its
 * sex, marriage, dtypeid and department columns. The table is changed in place and the same
 * instance is returned, so callers can ignore the return value.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.Department;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;
using TelriDor.Repository.Entitys.Bas;
using System;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Department
{
    class DepartmentAppHelper
    {
        /// <summary>
        /// The table must already have sex, marriage, dtypeid and department columns and must not
        /// yet have any of the three added names, because DataColumnCollection.Add throws on a
        /// duplicate name.
        /// </summary>
        public static DataTable FormatListData(DataTable table)
        {
            table.Columns.Add("sexname", typeof(System.String));
            table.Columns.Add("marriagename", typeof(System.String));
            table.Columns.Add("dfullname", typeof(System.String));
            foreach (DataRow dr in table.Rows)
            {
                // A missing sex and any nonzero value get the same label; only 0 gets the other
                // one.
                if (dr["sex"] == System.DBNull.Value)
                {
                    dr["sexname"] = "男";
                }
                else if (Convert.ToInt16(dr["sex"]) == 0)
                {
                    dr["sexname"] = "女";
                }
                else
                {
                    dr["sexname"] = "男";
                }

                // Marriage values other than null, 0, 1 or 2 match no branch, so marriagename
                // stays DBNull for that row.
                if (dr["marriage"] == System.DBNull.Value)
                {
                    dr["marriagename"] = "未婚";
                }
                else if (Convert.ToInt16(dr["marriage"]) == 0)
                {
                    dr["marriagename"] = "未婚";
                }
                else if (Convert.ToInt16(dr["marriage"]) == 1)
                {
                    dr["marriagename"] = "已婚";
                }

                else if (Convert.ToInt16(dr["marriage"]) == 2)
                {
                    dr["marriagename"] = "离异";
                }

                // A DBNull dtypeid becomes an empty string here, so the department name is copied
                // only for rows whose dtypeid is null or empty; rows that have a dtypeid get an
                // empty name.
                if (dr["dtypeid"].ToString() != "")
                {
                    dr["dfullname"] = "";
                }
                else
                {
                    dr["dfullname"] = dr["department"] != null ? dr["department"].ToString() : "";
                }



            }
            return table;
        }
    }
}
