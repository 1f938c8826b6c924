/*
 * Converts raw employee database values into what the employee pages show. FormatListData adds
 * sex, marriage and department name text columns to a list table and fills them row by row from
 * codes and department ids. GetEditData loads one employee joined with its assist record, either
 * directly by typeid1 or by typeid limited to the employees the current operator manages. It falls
 * back to defaults for a new employee, then adds page state such as parent id, operator, modify
 * setting and an image key.
 */
using System;
using System.Data;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.DataValidate.Bases;
using TelriDor.Web.Models;
using JalviTec.ORM;
using static TelriDor.DbConnection.CustomDapperExtensions;
using static TelriDor.Web.BaseModules.Utils.ApplicationUtil;
using static TelriDor.Web.FrameWorks.IocInstance;

namespace TelriDor.Web.BasicConfigModules.Base.Employee
{
    [Serializable]
    public class EmployeePageHelper
    {
        #region 转换符合格式的数据
        /// <summary>
        /// 格式化列表查询的DataTable
        /// </summary>
        /// <param name="table"></param>
        public static DataTable FormatListData(DataTable table)
        {
            // Columns.Add throws on a duplicate name, so a table can be passed through here only
            // once.
            table.Columns.Add("sexname", typeof(string));
            table.Columns.Add("marriagename", typeof(string));
            table.Columns.Add("dfullname", typeof(string));

            foreach (DataRow row in table.Rows)
            {
                // A DBNull or any nonzero sex code gives "男"; only 0 gives "女".
                if (row["sex"] == DBNull.Value)
                {
                    row["sexname"] = "男";
                }
                else if (Convert.ToInt16(row["sex"]) == 0)
                {
                    row["sexname"] = "女";
                }
                else
                {
                    row["sexname"] = "男";
                }

                // DBNull and 0 give "未婚", 1 gives "已婚" and 2 gives "离异"; any other code leaves
                // marriagename as DBNull.
                if (row["marriage"] == DBNull.Value)
                {
                    row["marriagename"] = "未婚";
                }
                else if (Convert.ToInt16(row["marriage"]) == 0)
                {
                    row["marriagename"] = "未婚";
                }
                else if (Convert.ToInt16(row["marriage"]) == 1)
                {
                    row["marriagename"] = "已婚";
                }
                else if (Convert.ToInt16(row["marriage"]) == 2)
                {
                    row["marriagename"] = "离异";
                }

                // A department id takes its full name from bas_department; otherwise the raw
                // department text is used, and a DBNull there prints as an empty string.
                if (row["did"].ToString() != "")
                {
                    row["dfullname"] = ApplicationUtil.GetBaseFullName("bas_department", "DID", row["did"].ToString());
                }
                else
                {
                    row["dfullname"] = row["department"] == null ? "" : row["department"].ToString();
                }
            }

            return table;
        }
        #endregion

        #region 编辑
        /// <summary>
        /// 取得编辑或列表数据 
        /// </summary>
        /// <param name="PageParams"></param>
        /// <returns></returns>
        public static IHashObject GetEditData(IHashObject PageParams)
        {
            var typeId = PageParams.GetValue("typeid", "");
            // A missing parid defaults to "00001"; typeid and typeid1 default to empty.
            var paId = PageParams.GetValue("parid", "00001");
            var typeID1 = PageParams.GetValue("typeid1", "");

            IHashObject query = new HashObject();
            using (var context = Resolve<IDbContextFactory>().Create())
            {
                // Loading by typeid1 skips both the deleted check and the managed-employee filter
                // applied in the other branch.
                if (typeID1 != "")
                {
                    var sqlparams = new SqlDbParameters
                    {
                        { "@typeid1", typeID1 }
                    };
                    query = context.SelectFirstRow(@"select e.eid,e.typeId,e.Parid,e.level,e.soncount,e.sonnum,e.FullName,e.[Name],e.UserCode,dfullname=(select top 1 fullname from bas_department d where d.did=e.did),EA.Tel,EA.Address,EA.Comment,EA.deleted,EA.Sex,EA.Nation,EA.Knowledge,EA.Blood,EA.Health,EA.IDcard,
                        sfullname=(select fullname from bas_stype s where s.sid=e.sid),e.sid,
						case when EA.Birthday='2050-01-01' then null else EA.Birthday end as Birthday,EA.Marriage,EA.Job,EA.Job2,
						case when EA.JobTime='2050-01-01' then null else EA.JobTime end as JobTime,EA.Tel2,EA.Mob,EA.Mail,EA.political,EA.nat_place,EA.college,EA.for_language,EA.reg_place,EA.com_level,EA.weight,EA.stature,EA.fam_status,EA.informer,EA.speciality,EA.for_lan_level,EA.PostCode,
						EA.Email,e.DID,e.PyCode,case when EA.MaxPre =-1 then null else EA.maxpre end as maxpre,EA.tichengRate,EA.qq,EA.msn,EA.blog,EA.mblog,EA.BuyerMinvalue as buyerminvalue,EA.SaleMinvalue as saleminvalue from bas_Employee e
                           inner join Bas_Employee_Assist EA on e.eid=EA.eid where e.typeid=@typeid1", sqlparams);
                }
                else
                {
                    // For an existing employee, the deleted record is rejected first with its own
                    // message.
                    CheckError(typeId != "" && BaseUtils.BaseInfoNotExist("bas_employee", typeId), "职员已被删除！");
                    var sqlparams = new SqlDbParameters
                    {
                        { "@typeid", typeId }
                    };
                    // The filter keeps only type ids returned by F_BaseGetManETypeAll for the
                    // current operator's EID.
                    query = context.SelectFirstRow("select e.eid,e.typeId,e.Parid,e.level,e.soncount,e.sonnum,e.FullName,e.[Name],e.UserCode,dfullname=(select top 1 fullname from bas_department d where d.did=e.did),EA.Tel,EA.Address,EA.Comment,EA.deleted,EA.Sex,EA.Nation,EA.Knowledge,EA.Blood,EA.Health,EA.IDcard,"
                           + @"sfullname=(select fullname from bas_stype s where s.sid=e.sid),e.sid,
						case when EA.Birthday='2050-01-01' then null else EA.Birthday end as Birthday,EA.Marriage,EA.Job,EA.Job2,
						case when EA.JobTime='2050-01-01' then null else EA.JobTime end as JobTime,EA.Tel2,EA.Mob,EA.Mail,EA.political,EA.nat_place,EA.college,EA.for_language,EA.reg_place,EA.com_level,EA.weight,EA.stature,EA.fam_status,EA.informer,EA.speciality,EA.for_lan_level,EA.PostCode,
						EA.Email,e.DID,e.PyCode,case when EA.MaxPre =-1 then null else EA.maxpre end as maxpre,EA.tichengRate,EA.qq,EA.msn,EA.blog,EA.mblog ,EA.BuyerMinvalue as buyerminvalue,EA.SaleMinvalue as saleminvalue from bas_Employee e inner join Bas_Employee_Assist EA on e.eid=EA.eid where e.typeid=@typeid and e.typeid in (select typeid from  F_BaseGetManETypeAll('" + SessionManager.EID + "'))", sqlparams);
                    // A row that exists but falls outside that filter comes back null and is
                    // rejected here; an empty typeId passes with a null result.
                    CheckError(typeId != "" && query == null, "职员不在管辖的权限范围内！");
                }

                // No row means a new employee, seeded with sex 1 and marriage 0, which
                // FormatListData would show as "男" and "未婚".
                if (query == null)
                {
                    query = new HashObject();
                    query["sex"] = 1;
                    query["marriage"] = 0;
                }
                // typeid is set from the typeid parameter even when the row was loaded by typeid1,
                // so it can be empty in that case.
                query["typeid"] = typeId;
                query["parid"] = paId;
                query["operaterid"] = UserInfoSetting.UserTypeID;
                query["inicanmodify"] = UserConfigSetting.IniCanModify;
                query["viewFlag"] = "0";
                // A new employee gets a GUID with hyphens replaced, for example "a1b2-c3" becomes
                // "a1b2_c3"; an existing one reuses its typeId.
                query["imgrandom"] = (string.IsNullOrEmpty(typeId) ? Guid.NewGuid().ToString().Replace("-", "_") : typeId);

                return query;
            }
        } 
        #endregion
    }
}
