/*
 * Checks an imported bill row's work group against Bas_WorkGroup and, on success, copies the
 * matched ID and full name onto the row. The configured base-info key decides whether the row's
 * WorkGroupInfo value is matched to UserCode or FullName, and deleted rows are excluded. The
 * caller gets an error message for a missing, non-leaf or typeid-less group, or an empty string
 * when the row passes.
 */
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Repository;
using Newtonsoft.Json;
using Galbenia.Web;
using System.Text;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 班组校验
    /// </summary>
    public class WorkGroupDetailProcess : Process
    {
        public WorkGroupDetailProcess(IDbContext dbContext, ConfigInfo configInfo) : base(dbContext, configInfo)
        {

        }

        public string Process<T>(T detail)
        {
            string filterParam = null;

            switch (_configInfo.BaseInfoKey)
            {
                case BaseInfoCheckerKey.ByCode:
                    filterParam = @"UserCode = @Value";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    filterParam = @"FullName = @Value";
                    break;
            }

            var sb = new StringBuilder(500);
            sb.AppendFormat(@"SELECT typeid,workgroupid,sonnum,fullname,usercode FROM Bas_WorkGroup WHERE {0} AND Deleted=0", filterParam);

            var sqlDbParameters = new SqlDbParameters();
            // Only the column name is formatted into the SQL text; the cell value goes in through
            // the @Value parameter.
            sqlDbParameters.Add("@Value", detail.GetStringValue("WorkGroupInfo"));
            var obj = _dbContext.SelectFirstRow(sb.ToString(), sqlDbParameters, commandType: CommandType.Text);
            if (obj == null)
            {
                return "该工作组不存在或停用!";
            }
            // A nonzero sonnum means the group has child nodes, so only leaf groups are accepted.
            if (obj.GetValue<int>("sonnum") != 0)
            {
                return "该工作组不能为父节点!";
            }
            string typeID = obj.GetValue<string>("typeid", string.Empty);
            int workGroupID = obj.GetValue<int>("workgroupid", 0);
            string fullName = obj.GetValue<string>("fullname", "");
            if (string.IsNullOrEmpty(typeID))
            {
                return "工作组信息不合法!";
            }
            detail.SetPropertyValue("WorkGroupID", workGroupID);
            detail.SetPropertyValue("WorkGroupFullName", fullName);
            return string.Empty;
        }
    }
}
