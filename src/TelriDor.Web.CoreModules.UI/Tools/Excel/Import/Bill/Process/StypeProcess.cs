/*
 * Resolves and validates the branch named on an imported bill. For the S6 and S1/S3 versions,
 * Process only refuses initial bills when a fixed SID is marked as opened, and otherwise returns
 * an empty string. On all other versions it finds the branch by code or by full name, as the
 * configuration's BaseInfoKey says. It then rejects missing, parent or invalid branches, branches
 * already opened for initial bills and, unless EID is 2, branches the operator lacks permission
 * for. On success it writes the branch's sid into the bill's SID property and returns null; a
 * non-empty string is an error message.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using System.Data;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 分支机构
    /// </summary>
    public class StypeProcess : Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.Process
    {
        /// <summary>
        /// 业务处理
        /// </summary>
        public StypeProcess(IDbContext dbContext, ConfigInfo configInfo) : base(dbContext, configInfo)
        {
        }

        /// <summary>
        /// 单据分支机构处理
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bill"></param>
        /// <param name="isIniBill">是否存在业务表（单据表）</param>
        /// <returns></returns>
        public string Process<T>(T bill, bool isIniBill = true)
        {
            var strSql = string.Empty;
            var parameters = new SqlDbParameters();
            //S12 开账其他方式只需要开前期初始化一张分支机构,不需要开具体年月的分支机构账
            if (VersionInfo.IsS6Version() || VersionInfo.IsS1OrS3Version())
            {
                // In this version branch no branch lookup is done and SID is not set on the bill;
                // only initial bills are checked, against the fixed SID 2.
                if (isIniBill == true)
                {
                    strSql = "SELECT SID FROM Sys_SType_UserConfig WHERE SID = @SID and Value = 1";
                    parameters.Add("@SID", 2);
                    var RetValue = _dbContext.SelectFirstRow(strSql, parameters);
                    // Any Sys_SType_UserConfig row with Value = 1 for that SID counts as opened.
                    if (RetValue != null)
                    {
                        return "分支机构已开帐!";
                    }
                }
                return string.Empty;
            }
            var strCodeOrName = string.Empty;
            var strCodeOrNameMsg = string.Empty;
            var strSFullName = string.Empty;
            // ByCode matches Bas_SType.UserCode against the bill's StypeCode; ByFullName matches
            // FullName against the bill's SFullName.
            BaseInfoCheckerKey baseInfoKey = _configInfo.BaseInfoKey;
            switch (baseInfoKey)
            {
                case BaseInfoCheckerKey.ByCode: //对应editUserCode
                    {
                        strCodeOrName = "UserCode = @Value";
                        strCodeOrNameMsg = "编号";
                        strSFullName = "StypeCode";

                        break;
                    }
                case BaseInfoCheckerKey.ByFullName: //对应FullName
                    {
                        strCodeOrName = "FullName = @Value";
                        strCodeOrNameMsg = "名称";
                        strSFullName = "SFullName";

                        break;
                    }
                // Any other key leaves all three strings empty.
                default:
                    {
                        break;
                    }
            }

            var stypeValue = bill.GetStringValue(strSFullName);
            // An empty value stops here; for example, with ByCode and a blank StypeCode, the
            // message names the code field.
            if (string.IsNullOrEmpty(stypeValue))
            {
                return string.Format("分支机构{0}不能为空!", strCodeOrNameMsg);
            }

            // Only the column chosen above is built into the SQL text, while the value goes in as
            // the @Value parameter; only rows with Deleted = 0 match, and only the first match is
            // used.
            strSql = string.Format("SELECT sid,typeid,sonnum FROM Bas_SType WHERE {0} AND Deleted=0", strCodeOrName);
            parameters = new SqlDbParameters();
            parameters.Add("@Value", stypeValue);

            var stype = _dbContext.SelectFirstRow(strSql, parameters);
            if (stype == null)
            {
                return "分支机构不存在！";
            }
            // A non-zero sonnum is rejected as a parent node.
            if (stype.GetValue<int>("sonnum") != 0)
            {
                return "分支机构不能为父节点";
            }
            var stypeId = stype.GetValue<int>("sid", 0);
            var typeId = stype.GetValue<string>("typeid", string.Empty);
            // A missing or zero sid is rejected even though the row was found.
            if (stypeId == 0)
            {
                return "分支机构信息不合法";
            }
            // Unlike the early version branch, this opened check uses the branch's own sid.
            if (isIniBill == true)
            {
                strSql = "SELECT stypeid FROM Sys_SType_UserConfig WHERE SID = @SID and Value = 1";
                parameters = new SqlDbParameters();
                parameters.Add("@SID", stypeId);
                stype = null;
                stype = _dbContext.SelectFirstRow(strSql, parameters);
                if (stype != null)
                {
                    return "分支机构已开帐!";
                }
            }
            if (_configInfo.EID != 2) // EID==2表示内部帐套
            {
                stype = null;
                // Looks for the branch's typeid among the rows F_GetManDetailSType returns for
                // this EID; if no row comes back, the operator lacks permission.
                strSql = " SELECT TOP 1 1 FROM F_GetManDetailSType(@EID) WHERE TypeId=@typeid";
                parameters = new SqlDbParameters();
                parameters.Add("@EID", _configInfo.EID);
                parameters.Add("@typeid", typeId);
                var getRetValue = _dbContext.SelectFirstRow(strSql, parameters);
                if (getRetValue == null)
                {
                    return "当前操作员不具备该分支机构的权限";
                }
            }
            // SID is written only after every check has passed.
            bill.SetPropertyValue("SID", stypeId);
            return null;
        }
    }
}
