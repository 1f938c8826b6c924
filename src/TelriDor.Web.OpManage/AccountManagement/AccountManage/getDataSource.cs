/*
 * Builds the account list for the session's company. Query reads the company's non-deleted rows
 * from fmd_accountlist on the master database. It then opens each account's own database and reads
 * version, activation, classification and menu settings from sys_sysData. It returns a copy of the
 * account rows with five extra columns holding those values or defaults. A failed per-account read
 * keeps the defaults and sets an error label rather than stopping the list.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text; 

namespace TelriDor.Web.OpManage.AccountManagement.AccountManage
{
    [System.Serializable]
    public class getDataSource : MemoryDataProviderBase<FxHashBaseParams>
    {
        public getDataSource(FxHashBaseParams queryParams) : base(ConnectionUtils.GetFxMasterDBConnection(), queryParams, false) { }
        public override void SetQueryParams(FxHashBaseParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            DataTable dt = new DataTable();

            using (var db = DbContextFactory.CreateFxMaster())
            {
                var TableName = TelriDorConditional.ProductTable;

                //获取账套信息
                var accountSql = string.Format(@"SELECT  id,companyid,dbname,acode,aname,case display when 1 then '' when 0 then '隐藏' end as display,  case actived when 0 then '' when 1 then '激活' end as actived,createtime,displayorder
                                        FROM fmd_accountlist  where isdeleted=0 and companyid=@companyid order by displayorder,id ");


                // display 0 and actived 1 become text labels and their other listed value an empty
                // string; any other value gives NULL, because the CASE expressions have no ELSE.
                dt = db.QueryDataTable(accountSql, new { companyid = SessionManager.CompanyID } );
                 
            }

            // Clone copies the columns but no rows, and the five columns are appended in this
            // order, which the c - 5 to c - 1 indexes below depend on.
            DataTable newTable = dt.Clone();
            var column1 = new DataColumn("prodcutclassify", typeof(int));
            newTable.Columns.Add(column1);

            var column2 = new DataColumn("isinvocation", typeof(string));
            newTable.Columns.Add(column2);

            var column3 = new DataColumn("ver", typeof(string));
            newTable.Columns.Add(column3);

            var column4 = new DataColumn("error", typeof(string));
            newTable.Columns.Add(column4);

            var column5 = new DataColumn("menuconfig", typeof(bool));
            newTable.Columns.Add(column5);
              
            // For example, nine selected columns plus five added give c = 14, so prodcutclassify
            // sits at index 9 and menuconfig at 13.
            var c = newTable.Columns.Count;



            using (var db1 = DbContextFactory.CreateFxMaster())
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // These defaults remain when the account database cannot be read or lacks a
                    // setting.
                    string ver = string.Empty;
                    string isinvocation = "未启用";
                    string error = string.Empty;
                    int classifyValue = 0;
                    bool menuConfig = false;

                    var subdatasets = new List<IHashObject>();

                    try
                    {
                        //查询账套产品类型 
                        StringBuilder sql = new StringBuilder();
                        string dbname = dt.Rows[i]["dbname"].ToString().Replace("]", "]]");
                        sql.Append($" SELECT subname,subvalue  FROM [{dbname}].dbo.sys_sysData where subName IN('Version','IsInvocation','prodcutclassify','menuconfig')  ");
                        subdatasets = db1.Select(sql.ToString()).AsList<IHashObject>() ?? new List<IHashObject>();
                    }
                    catch (System.Exception exception)
                    {
                        // On any failure the list stays empty, so only the error text differs from
                        // the defaults.
                        IocInstance.Log.ErrorFormat("读取账套列表时出现异常：{0}", exception.Message);

                        ver = "";
                        error = "数据库不存在";
                    }
                    // The comparisons are case-sensitive, so only subnames stored exactly as
                    // Version, IsInvocation, ProdcutClassify and MenuConfig are picked up; if a
                    // name appears twice, the later row wins.
                    subdatasets.ForEach(item =>
                    {
                        if (item.GetValue<string>("subname") == "Version")
                        {
                            ver = item.GetValue<string>("subvalue");
                        }
                        if (item.GetValue<string>("subname") == "IsInvocation")
                        {
                            // Any value other than 0, null included, counts as enabled.
                            isinvocation = item.GetValue<string>("subvalue") == "0" ? "未启用" : "已启用";
                        }
                        if(item.GetValue<string>("subname") =="ProdcutClassify")
                        {
                            classifyValue = item.GetValue<int>("subvalue");
                        }
                        if(item.GetValue<string>("subname") == "MenuConfig")
                        {
                            menuConfig = item.GetValue<bool>("subvalue");
                        }
                    });

                    //将旧行的值，赋给新行   
                    object[] rowValues = new object[c];
                    // CopyTo fills the first c - 5 slots with the original row, leaving the last
                    // five for the values read above.
                    dt.Rows[i].ItemArray.CopyTo(rowValues, 0);
                    rowValues[c - 5] = classifyValue;
                    rowValues[c - 4] = isinvocation;
                    rowValues[c - 3] = ver;
                    rowValues[c - 2] = error;
                    rowValues[c - 1] = menuConfig;
                    newTable.Rows.Add(rowValues);  
                }
            }
            return newTable;
        } 
    }
}
