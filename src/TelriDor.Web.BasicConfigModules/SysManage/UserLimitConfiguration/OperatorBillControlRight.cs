/*
 * Prepares the page that sets which bill and report columns one operator may see or edit, and
 * saves those choices back. Initialize uses GetEid to turn the employee typeid into an eid. It
 * then reads the stored column rights and writes checked and readonly flags into the bill field
 * lists before passing everything to the page through Context. SaveData receives the edited rows
 * through an Ajax call and rewrites Sys_LoginUserCol one row at a time. A display code links both
 * sides: 0 shows as unchecked and readonly, 1 as checked and editable, and 2 as unchecked and
 * editable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfiguration
{
    public class OperatorBillControlRight : Core.Pages.ParamsPagerController<UserLimitConfigurations.OperatorBillControlRightPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            
            string etypeid = pageParams.etypeid.ToString();
            string empName = pageParams.fullname.ToString();
            // GetEid returns the first Bas_Employee row whose typeid matches. Its eid column is
            // the operator key used by every later query and by the page.
            string eid = GetEid(etypeid)["eid"].ToString();
            
            System.Collections.Hashtable table = UserConfigurations.BillFieldInfo.BillFieldTable;
            
            Context["etypeid"] = etypeid;
            Context["eid"] = Convert.ToInt32(eid);
            // The table is stored by reference, so the page sees the checked and readonly flags
            // that the loop below writes into its lists.
            Context["billInfo"] = table;
            Context["reportInfo"] = TelriDor.Web.BasicConfigModules.SysManage.UserConfigurations.BillControlRightHelper.GetReportFields(eid);
            Context["fullName"] = empName;
            // The column width is 165 when combination products are enabled and 120 otherwise.
            Context["salewidth"] = (Config.UserConfigSetting.CombinAtionProduct ? 165 : 120);
            Context["iscombination"] = Config.UserConfigSetting.CombinAtionProduct;
            Context["type"] = 1;
            Context["isT3version"] = Core.VersionInfo.IsS1OrS3Version().ToString(); ;
            IHashObjectList dataBase = null;
            using (var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var helper = new UserConfigurations.OperatorHelper(context);
                // Replaces the fullName taken from the page parameters with the name read from the
                // database.
                Context["fullName"] = helper.GetOperatorName(etypeid);
                UserConfigurations.BillControlRightHelper helper_OperatorBillControlRight = new UserConfigurations.BillControlRightHelper(context);
                dataBase = helper_OperatorBillControlRight.GetOperatorBillRight(eid);
            }

                
                // The rows are already loaded, so this merge runs after the connection is
                // disposed. Each stored row is matched to a bill field by bill type key and field
                // name, and rows whose bill type is not in the table are ignored.
                for (int i = 0; i < dataBase.Count; i++)
                {
                    IHashObject item = dataBase[i];
                    string billType = item["billtype"].ToString();
                    string field = item["coldatafield"].ToString();
                    int display = Convert.ToInt32(item["display"]);

                    if (table[billType] != null)
                    {
                        var lstt = table[billType] as IHashObjectList;

                        for (int j = 0; j < lstt.Count; j++)
                        {
                            if (lstt[j]["field"].ToString() == field)
                            {
                                // Worked values: display 0 gives checked false and readonly true;
                                // display 1 gives checked true and readonly false; display 2 gives
                                // checked false and readonly false. These are the same codes
                                // SaveData writes.
                                lstt[j]["checked"] = display == 0 || display == 2 ? false : true;
                                lstt[j]["readonly"] = display == 1 || display == 2 ? false : true;
                            }
                        }
                    }
                }

            StringBuilder sb = new StringBuilder();

            StringBuilder billCateList = new StringBuilder();
            StringBuilder reportCateList1 = new StringBuilder();

            StringBuilder reportCateList2 = new StringBuilder();

            StringBuilder reportCateList = new StringBuilder();//单据报表Tab


            //生成单据列表
            #region 牛逼生成代码

            sb.Append("0=销售类,");
            // Each list is a run of index=label pairs, and every entry ends with a comma; the last
            // comma is cut off before the list reaches Context.
            billCateList.Append("0=销售类,");
            reportCateList1.Append("0=销售管理,");
            reportCateList2.Append("0=销售管理,");
            reportCateList.Append("0=销售类,");

            sb.Append("1=采购类,");
            billCateList.Append("1=采购类,");
            reportCateList1.Append("1=采购管理,");
            reportCateList2.Append("1=采购管理,");
            reportCateList.Append("1=采购类,");

            sb.Append("2=仓储类,");
            billCateList.Append("2=仓储类,");
            reportCateList1.Append("2=仓储管理,");
            reportCateList2.Append("2=仓储管理,");
            reportCateList.Append("2=仓储类,");

            billCateList.Append("3=维修类,");

            reportCateList.Append("3=维修类,");

            reportCateList.Append("4=期初类,");

            sb.Append("4=往来类,");
            billCateList.Append("4=往来类,");
            reportCateList1.Append("3=单据中心,");
            reportCateList2.Append("3=单据中心,");

            sb.Append("5=成本费用类,");
            billCateList.Append("5=成本费用类,");

            sb.Append("6=会员类,");
            billCateList.Append("6=会员类,");
            reportCateList1.Append("4=总账管理,");

            // Drops the last character, so "0=a,1=b," becomes "0=a,1=b". The length check stops an
            // empty builder from calling Substring with a length of -1.
            Context["BillCateList"] = billCateList.Length > 0 ? billCateList.ToString().Substring(0, billCateList.Length - 1) : "";
            // When isuseacsystem is set, reportCateList1 is used, which has an extra index 4
            // entry; otherwise reportCateList2 is used.
            Context["reportCateList"] = Config.UserConfigSetting.isuseacsystem ? reportCateList1.Length > 0 ? reportCateList1.ToString().Substring(0, reportCateList1.Length - 1) : "" : reportCateList2.Length > 0 ? reportCateList2.ToString().Substring(0, reportCateList2.Length - 1) : "";

            #endregion
        }
        public IHashObject GetEid(string etypeid)
        {
            IHashObject one = null;

            using (var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                //查询获得职员eid
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@etypeid", etypeid);
                one = context.SelectFirstRow("SELECT eid FROM dbo.Bas_Employee WHERE typeid = @etypeid", dbParameters);
            }
            return one;

        }

        /// <summary>
        /// Called from the page with the edited rows and the operator's eid. Each row's existing
        /// record is deleted first, and a new one is inserted only when a code must be kept, so a
        /// readonly row without a report name ends up with no record. Returns true when at least
        /// one row was deleted or inserted, true for an empty list, and false on any exception.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public bool SaveData(List<UserLimitConfigurations.OperatorBillControlRightListDto> dtos, int EID)
        {
            Galbenia.Web.Caches.ICacheManager cService = IocInstance.Resolve<Galbenia.Web.Caches.ICacheManager>();

            try
            {
                using (var context = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
                {
                    if (dtos.Count > 0)
                    {
                        int result = 0;

                        foreach (var model in dtos)
                        {
                            //首先删除该操作员具体的单据列控制
                            SqlDbParameters dbParameters = new SqlDbParameters();
                            dbParameters.Add("@EID", EID);


                            // Bill rows are keyed by keyid; report rows have no keyid and use the
                            // report name as BillType.
                            if (!string.IsNullOrEmpty(model.keyid))
                            {
                                dbParameters.Add("@BillType", model.keyid);
                            }
                            else
                            {
                                dbParameters.Add("@BillType", model.reportname);
                            }


                            dbParameters.Add("@ColDataField", model.field);
                            result += context.Execute("delete from Sys_LoginUserCol where EID=@EID and BillType=@BillType and ColDataField=@ColDataField",  dbParameters);

                            // Editable and checked gives 1, editable and unchecked gives 2, and
                            // readonly gives 0, which reverses the mapping in Initialize.
                            int display = 0;
                            if (!model.Readonly)
                            {
                                display = 1;
                                if (!model.Checked)
                                {
                                    display = 2;
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(model.reportname))
                                {
                                    continue;
                                }
                            }

                            dbParameters.Add("@Display",  display);
                            string insert = "INSERT INTO [dbo].[Sys_LoginUserCol](EID,BillType,ColDataField,Display) VALUES(@EID,@BillType,@ColDataField,@Display)";
                            result += context.Execute(insert, dbParameters);
                        }
                        // Both column caches for the current database are cleared so the new
                        // rights are read again; an empty list skips this step and returns true.
                        cService.GetCache("Columns_Bill_" + SessionManager.DataBase).Clear();
                        cService.GetCache("Columns_Report_" + SessionManager.DataBase).Clear();
                        return result > 0 ? true : false;
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                return false;
            }

        }

    }
}
