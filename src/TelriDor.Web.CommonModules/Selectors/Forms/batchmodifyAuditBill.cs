/*
 * Backs a page that changes one attribute across many selected bills in a single call. Initialize
 * runs GetUserDine, which for type 5 edits loads the user-defined field definitions and the opened
 * bill's current values into the view context. BatchModify checks the new value according to its
 * type, packs the selected bills into a table and hands everything to the GP_ModifyAuditBill
 * procedure. It returns either a message or the procedure's list and update count. GetDefineStr,
 * GetAcPeriodMaxDate and GetIP supply the encoded field string, the latest accounting period end
 * and the client address that BatchModify uses.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Core.Billings;
using JalviTec.ORM;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Web;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class batchmodifyAuditBill: Web.Core.GalbeniaImplementaction.PageController
    {
        public override void Initialize()
        {
            base.Initialize();
            GetUserDine();
        }
        [WebMethod]
        public HashObject BatchModify(HashObject obj)
        {
            HashObject res = new HashObject();
            string value = "";//新日期、新职员、新部门、定义字段新内容
            int type = obj.GetValue<int>("type", 0);
            // Only type 5 sends an object of field values; every other type sends a plain string,
            // which defaults to empty when absent.
            if (type != 5)
            {
                value = obj.GetValue<string>("value", "");
            }
            else
            {
                value = GetDefineStr(obj.GetValue<HashObject>("value"));
            }
            // Dates are checked before the database is touched. DateTime.Parse runs outside the
            // try below, so an unparsable date throws out of the method rather than becoming a
            // message.
            if (type == 1)
            {
                if (string.IsNullOrEmpty(value))
                {
                    res.Add("message", "输入的新日期不能为空");
                    return res;
                }
                // A new date earlier than the closing date is rejected unless frompage is 2; with
                // frompage 2 a date later than it is rejected instead, so each case checks one
                // side only.
                if (obj.GetValue<int>("frompage", 0) != 2 && DateTime.Parse(value) < DateTime.Parse(StypeMonthProcSetting.MonthProcDate))//期初单据在单据导入阶段不用判断结存日期
                {
                    res.Add("message", "输入的新日期小于月结存日期，不允许修改！");
                    return res;
                }
                if (obj.GetValue<int>("frompage", 0) == 2 && DateTime.Parse(value) > DateTime.Parse(StypeMonthProcSetting.MonthProcDate))//期初单据在期初单据审核阶段判断结存日期
                {
                    res.Add("message", "期初单据录单日期不能大于本期开始日期，请确认后重试！");
                    return res;
                }
                // Compared against the largest period end in Ac_Period; a later date falls in no
                // accounting period.
                if (DateTime.Parse(value) > DateTime.Parse(GetAcPeriodMaxDate()))
                {
                    res.Add("message", "单据日期不在设置的会计期间内，请在“系统管理→其他→会计期间维护”中（换行）通过点击【增加最大年度】进行最新会计期间的设置！");
                    return res;
                }
            }
           
            if (type == 2)
            {
                // Example: "12&3" passes, while "12&" or "12" is rejected because a part is empty
                // or missing.
                string[] values = value.Split('&');//职员id与部门id之间用&进行分隔
                if (values.Length < 2 || string.IsNullOrEmpty(values[0]) || string.IsNullOrEmpty(values[1])) 
                {
                    res.Add("message", "职员和部门为必填项！");
                    return res;
                }
            }
            
            // Each selected bill becomes one row holding its type and number id as strings, and
            // the whole table is passed as @SelectedBill.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("BillType"));
            dataTable.Columns.Add(new DataColumn("BillNumberID"));
            dataTable.Columns.Add(new DataColumn("ID"));
            try
            {
                // Each element must be a HashObject; any other element makes the cast fail, and
                // the catch below reports that as a message.
                foreach (HashObject hashObject in obj.GetValue<object[]>("data"))
                {
                    DataRow dataRow = dataTable.NewRow();
                    dataRow["BillType"] = hashObject.GetValue<string>("billtype", "");
                    dataRow["BillNumberID"] = hashObject.GetValue<string>("id", "");
                    dataTable.Rows.Add(dataRow);
                    
                }
                IDbContextFactory dbContextFactory = IocInstance.Resolve<IDbContextFactory>();
                using (var context = dbContextFactory.Create())
                {
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@SelectedBill", dataTable);
                    dbParameters.Add("@type", type);
                    dbParameters.Add("@value", value);
                    dbParameters.Add("@OperatorID", SessionManager.EID);
                    // The operator id and client address go to the procedure along with the
                    // change.
                    dbParameters.Add("@ip", GetIP());
                    dbParameters.Add("@frompage", obj.GetValue<int>("frompage", 0));
                    dbParameters.Add("@errmsg", "", dbType: DbType.String, ParameterDirection.Output);//错误信息
                    dbParameters.Add("@num", 0, dbType: DbType.Int32, ParameterDirection.Output);//更新单据数
                    // The procedure returns strings as its result set and reports through two
                    // output parameters, read back after the query: an error text and the number
                    // of bills updated.
                    var dataList = context.Query<string>("GP_ModifyAuditBill", dbParameters, commandType: CommandType.StoredProcedure);
                    var errorStr = dbParameters.Get<string>("@errmsg");//错误信息
                    var num = dbParameters.Get<int>("@num");//更新单据数
                    // A non-empty error text replaces the result, so the page receives either
                    // message or list and num, never both.
                    if (!string.IsNullOrEmpty(errorStr))
                    {
                        res.Add("message", errorStr);
                    }
                    else 
                    {
                        res.Add("list", dataList);
                        res.Add("num", num);
                    }
                   
                    return res;
                }

            }
            catch (Exception ex)
            {
                // Any exception while building the table or calling the procedure comes back as a
                // message instead of an error response.
                res.Add("message", ex.Message);
                return res;
            }
        }
        /// <summary>
        /// 构造自定义字段字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private string GetDefineStr(HashObject obj)
        {
            string result = "";
            bool haveValue = false;
            foreach (string key in obj.Keys)
            {
                if (!string.IsNullOrEmpty(obj.GetValue<string>(key)))
                {
                    result += key + "='" + obj.GetValue<string>(key).Replace("'", "''") + "'>";

                    // A value counts only if its index is below 26 or it is not "0". UD26 to UD30
                    // hold ids that GetUserDine joins to base tables, so "0" in those slots is not
                    // treated as a value.
                    if (Convert.ToInt32(key.Replace("ud", "")) < 26 || obj.GetValue<string>(key) != "0")
                    {
                        haveValue = true;
                    }
                }
                else
                {
                    if ((Convert.ToInt32(key.Replace("ud", "")) < 16 || Convert.ToInt32(key.Replace("ud", "")) > 25) && Convert.ToInt32(key.Replace("ud", "")) != 32)
                    {
                        result += key + "=''>";
                    }
                    else
                    {
                        result += key + "=null>";
                    }

                }
            }
            // If no field counts as a value, the result is empty, and BatchModify passes that on
            // unchanged.
            if (!haveValue)
            {
                return "";
            }
            else 
            {
                // Trim drops the separator left after the last pair.
                return result.Trim('>');
            }
           
        }

        /// <summary>
        /// 获取会计期间最大日期
        /// </summary>
        /// <returns></returns>
        private string GetAcPeriodMaxDate()
        {
            // Returns the latest FEnd as a string for BatchModify to parse.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    string sql = "SELECT MAX(FEnd) EndDate FROM dbo.Ac_Period";
                    return context.ExecuteScalar<string>(sql);//获取会计期间最大日期
                }
                catch (Exception exp)
                {
                    throw exp;
                }
            }
        }
        /// <summary>
        /// 获取IP地址
        /// </summary>
        /// <returns></returns>
        private string GetIP()
        {
            HttpContext currentContext = HttpContext.Current;

            if (currentContext == null)
                return string.Empty;

            HttpRequest request = currentContext.Request;

            if (request == null)
                return string.Empty;

            // Prefers the forwarded header, then REMOTE_ADDR, then UserHostAddress.
            string result = request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(result))
                result = request.ServerVariables["REMOTE_ADDR"];

            if (string.IsNullOrEmpty(result))
                result = currentContext.Request.UserHostAddress;

            // Accepts only a single dotted IPv4 address with octets 0 to 255. A comma list from a
            // proxy chain, an IPv6 address or an empty value falls back to 127.0.0.1.
            string ipRegex = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";

            if (!string.IsNullOrEmpty(result) && Regex.IsMatch(result, ipRegex))
                return result;

            return "127.0.0.1";
        }

        /// <summary>
        /// Runs at page load; only type 5 queries anything, and other types set both context
        /// entries to null.
        /// </summary>
        private void GetUserDine()
        {
            HashObject obj = base.pageParams;
            if(obj.GetValue<int>("type", 0) == 5)
            {
                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Lists the displayed user-defined field settings with DetailPart 0 for the
                    // bill type in show order, with the billdiy_ prefix removed from column names.
                    var sql = @"select uf.SelectorGroup,scr.FromColumn,scr.FromField,uf.DisplayName,uf.DefaultValue,uf.IsNullable,replace(ufName.ColumnName,'billdiy_','') as ColumnName,uf.IsMustInput,uf.IsTextSelector,uf.IsReadOnly,uf.DataTypeID From Sys_Column_ConfigMoudle scc 
left join  Sys_Column_UserDefine uf ON uf.ConfigModuleID = scc.ConfigModuleID  LEFT JOIN Sys_Column_UserDefineDisplayName ufName ON uf.ColumnID= ufName.ColumnID 
LEFT JOIN Sys_Column_RelativeBaseInfo scr ON uf.FromColumnID=scr.FromColumnID
where scc.BillType=@billtype and scc.DetailPart=0 and uf.IsDisplay=1  order by uf.showorder";
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@billtype", obj.GetValue<int>("billtype", 0));
                    base.Context["customControls"] = context.Select(sql, dbParameters, null, null, CommandType.Text);

                    // The table holding the values differs per bill type, so its name is read from
                    // Sys_BillName and the query is built as dynamic SQL run by sp_executesql with
                    // the ids as parameters. When no table is configured, nothing is selected.
                    // UD26 to UD30 are joined to the employee, PType, BType, department and stock
                    // tables to add their names.
                    sql = @"declare @indexdefine nvarchar(200),@sql nvarchar(max)
select @indexdefine = UserDefineIndexTable from Sys_BillName where BillType = @billtype
if ISNULL(@indexdefine, '') != ''

    begin
        set @sql = 'select bt.*,e.FullName as ud26name,p.FullName as ud27name,b.FullName as ud28name,d.FullName as ud29name, k.FullName as ud30name from ' + @indexdefine + ' bt left join Bas_Employee e on bt.UD26=e.EID left join Bas_PType p on bt.UD27=p.PID
left join Bas_BType b on bt.UD28=b.BID left join Bas_Department d on bt.UD29=d.DID left join Bas_Stock k on bt.UD30=k.KID where billnumberid=@billnumberid and billtype=@billtype';
                EXEC SP_EXECUTESQL @sql,N'@billnumberid INT,@billtype INT',@billnumberid,@billtype
                end";
                    // Added to the same parameter set, which still holds @billtype from the first
                    // query.
                    dbParameters.Add("@billnumberid", obj.GetValue<int>("billnumberid"));
                    // Only the first row of the bill's values is kept as definedata.
                    var customData = context.SelectFirstRow(sql, dbParameters, null, null, CommandType.Text, true);
                    base.Context["definedata"] =customData;
                }
            }
            else
            {
                base.Context["customControls"] = null;
                base.Context["definedata"] =null;
            }
        }
    }
}
