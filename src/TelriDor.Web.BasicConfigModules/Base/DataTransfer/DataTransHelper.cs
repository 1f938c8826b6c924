/*
 * Moves records to a new parent path in the table named by the request, using one shared DbHelper.
 * Save first splits the comma-separated IDs. For stock records it then checks, before anything is
 * written, that each record has the same Sid as its target. Next it runs one stored procedure per
 * ID inside a single transaction and rolls back on any failure. Finally it clears several cached
 * settings. GetColumnCaption maps a table name and parent path to the caption shown on the first
 * column.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.Repository;

namespace TelriDor.Web.BasicConfigModules.Base.DataTransfer
{
    /// <summary>
    /// 功能:资料转移
    /// 作用:便于代码重用
    /// </summary>
    public class DataTransHelper
    {
        /// <summary>
        /// Shared by every query and procedure call in Save, so the parameters and the transaction
        /// all go through this one instance.
        /// </summary>
        private DbHelper dbHelper;

        public DataTransHelper(DbHelper dbHelper)
        {
            this.dbHelper = dbHelper;
        }

        public int Save(IHashObject data)
        {
            // The value must exist under the key "typeIDs". Splitting "00001,00002" gives two IDs,
            // and Split keeps empty entries.
            string[] ids = ((IDictionary<string, object>)data)["typeIDs"].ToString().Split(',');
            int result = 0;
            //可移到任何地方，移动前先判断仓库的分支机构是否一致
            //仓库转移有限制：情形：1.仓库有记账库存，2.将1个仓库的分支机构移动到另外一个分支机构（非1，2公司），3.仓库分支机构不能修改
            if (data.GetValue<string>("dbname", "") == "bas_stock" && data.GetValue<string>("parid", "")!="00000")
            {
                // This check runs outside the try block. A mismatch throws before the transaction
                // starts, so no rollback and no cache clearing run for it.
                for (int i = 0; i < ids.Length; i++)
                {
                    string sql = "SELECT a.Sid,a.FullName,b.FullName as SFullName\r\n                                                    FROM Bas_Stock a INNER JOIN Bas_Stype b ON a.Sid=b.typeid\r\n                                                    WHERE a.typeid=@TypeID";
                    string sql2 = "SELECT a.Sid,b.FullName as SFullName\r\n                                                FROM Bas_Stock a INNER JOIN Bas_Stype b ON a.Sid=b.typeid\r\n                                                WHERE a.typeid=@ParID";

                    // Each lookup gets its parameter just before it runs: first the moved stock
                    // record by @TypeID, then the target record by @ParID.
                    dbHelper.AddParameter("@TypeID", ids[i].ToString());
                    DataRow objsDataRow =dbHelper.ExecuteFirstRowSQL(sql);
                    dbHelper.AddParameter("@ParID", data.GetValue<string>("parid", ""));
                    DataRow objsDataRow2 = dbHelper.ExecuteFirstRowSQL(sql2);
                    // If either row is missing, the Sid check is skipped for this ID.
                    if (objsDataRow != null && objsDataRow2 != null)
                        {
                        // Column 0 is Sid. The message names the moved stock, its Stype name and
                        // the target's Stype name.
                        if (objsDataRow[0].ToString() != objsDataRow2[0].ToString())
                            {
                                throw new Exception(string.Format("搬移仓库[{0}]的分支机构[{1}]与目标层仓库的分支机构[{2}]不一致,不能搬移!", objsDataRow[1].ToString(), objsDataRow[2].ToString(), objsDataRow2[1].ToString()));
                            }
                        }

                    }
                }

            try
            {
                dbHelper.BeginTransaction();
                for (int i = 0; i < ids.Length; i++)
                {
                    // The four inputs and the @TypeIDnew output are supplied again for each ID
                    // before the procedure call.
                    dbHelper.AddParameter("@OperatorID", SessionManager.EID);
                    dbHelper.AddParameter("@DBName", ((IDictionary<string, object>)data)["dbname"]);
                    dbHelper.AddParameter("@ParID", ((IDictionary<string, object>)data)["parid"]);
                    dbHelper.AddParameter("@TypeID", ids[i]);
                    dbHelper.AddOutputParameter("@TypeIDnew", "");
                    IHashObject output = new HashObject();
                    // The comparison ignores case, so both "ac_items" and "AC_ITEMS" select
                    // GP_MoveDataSaveForAcItems. Every other table uses GP_MoveDataSave.
                    string sql = data.GetValue<string>("dbname").ToUpper() == "AC_ITEMS" ? "GP_MoveDataSaveForAcItems" : "GP_MoveDataSave";
                    result = dbHelper.ExecuteOutputParameterProcedureAndReturnValue(sql, ref output);
                    // A negative return from any ID throws into the catch below, which rolls back
                    // the moves already made for earlier IDs.
                    if (result < 0)
                    {
                        throw new Exception();
                    }
                }
                dbHelper.CommitTransaction();
                // Returns the procedure's return value for the last ID.
                return result;
            }
            catch (Exception ex)
            {
                dbHelper.RollbackTransaction();
                // result still holds the last return value, or 0 if the first call itself threw.
                // For example, -1 from the second ID gives CheckError a true condition along with
                // ex.Message.
                BaseUtils.CheckError(result <= 0, ex.Message, new object[0]);
                return result;
            }
            finally
            {
                // This runs after a commit and after a rollback, clearing the account and company
                // settings along with the user, config, limit and company caches.
                SysDataSetting.InvalidateCache(SessionManager.AccountId(), SessionManager.CompanyID);
                UserInfoSetting.InvalidateCache();
                UserConfigSetting.InvalidateCache();
                LimitSetting.InvalidateCache();
                CompanyConfigSettings.InvalidateCache();
            }
        }

        /// <summary>
        /// 得到前台要展示的首列栏目名.
        /// </summary>
        /// <param name="typeName">表名.</param>
        /// <param name="parID">路径ID.</param>
        public static string GetColumnCaption(string typeName, string parID)
        {
            // Stays empty for any table not listed and for an ac_items path that matches no
            // prefix.
            string columnCaption = string.Empty;
            switch (typeName)
            {
                case "bas_ptype":
                    columnCaption = "商品";
                    break;
                case "bas_employee":
                    columnCaption = "职员";
                    break;
                case "bas_stock":
                    columnCaption = "仓库";
                    break;
                case "bas_areatype":
                    columnCaption = "地区";
                    break;
                case "bas_department":
                    columnCaption = "部门";
                    break;
                case "bas_workshop":
                    columnCaption = "车间";
                    break;
                case "bas_btype":
                    // A path starting "00001" gets the customer caption, and any other path gets
                    // the supplier caption. A parID shorter than 5 characters makes Substring
                    // throw.
                    if (parID.Substring(0, 5) == "00001")
                    {
                        columnCaption = "客户";
                    }
                    else
                    {
                        columnCaption = "供货商";
                    }

                    break;
                case "bas_pqitems":
                    columnCaption = "质检项目";
                    break;
                case "ac_items":
                    // Only the first 10 characters decide the caption. For example,
                    // "000010000400001" gives "0000100004", the bank account caption. A parID
                    // shorter than 10 characters makes Substring throw.
                    string modelCode2 = parID.Substring(0, 10);
                    if (modelCode2 == "0000100004")
                    {
                        columnCaption = "银行账户";
                    }
                    else if (modelCode2 == "0000300003")
                    {
                        columnCaption = "其他收入";
                    }
                    else if (modelCode2 == "0000400003")
                    {
                        columnCaption = "费用类型";
                    }
                    else if (modelCode2 == "0000100002")
                    {
                        columnCaption = "固定资产";
                    }
                    else if (modelCode2 == "0000100003")
                    {
                        columnCaption = "现金账户";
                    }

                    break;
                default:
                    break;
            }

            return columnCaption;
        }
    }
}
