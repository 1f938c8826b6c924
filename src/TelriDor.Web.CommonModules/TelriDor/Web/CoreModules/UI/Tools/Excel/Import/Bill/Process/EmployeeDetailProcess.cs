/*
 * Checks an imported bill detail's EtypeInfo text against undeleted Bas_Employee rows, matched by
 * user code or full name. On success it writes the employee's id and full name back onto the
 * detail as EID and EFullName. An empty return means success; any other return is the error
 * message for that row.
 */
using System.Data;
using System.Text;
using TelriDor.DbConnection;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class EmployeeDetailProcess : TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.Process
    {
        public EmployeeDetailProcess(IDbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo)
        {
        }

        public string Process<T>(T detail)
        {

            string str = string.Empty;
            string errorInfo = string.Empty;
            string condition = null;
            // BaseInfoKey picks which column the EtypeInfo text is matched against.
            switch (this._configInfo.BaseInfoKey)
            {
                case BaseInfoCheckerKey.ByCode:
                    condition = "UserCode = @Value";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    condition = "FullName = @Value";
                    break;
            }

            var sqlScript = new StringBuilder(500);
            sqlScript.AppendFormat("SELECT typeid,eid,sonnum,fullname,usercode FROM Bas_Employee WHERE {0} AND Deleted=0", condition);
            var dbParams = new SqlDbParameters();
            dbParams.Add("@Value", detail.GetStringValue("EtypeInfo"));
            // Field names come back in lower case, which is why the reads below use lower-case
            // keys. A null row means no undeleted employee matched.
            var employee = this._dbContext.SelectFirstRow(sqlScript.ToString(), dbParams, fieldNameToLower: true);
            if (employee == null) return "该负责人不存在或停用!";
            int sonNum = employee.GetValue("sonnum", 0);
            // Only rows whose sonnum is 0 are accepted.
            if (sonNum != 0) return "该负责人不能为父节点!";

            string typeid = employee.GetValue("typeid", string.Empty);
            int eident = employee.GetValue("eid", 0);
            string FullName = employee.GetValue("fullname", "");
            if (string.IsNullOrEmpty(typeid)) return "负责人信息不合法!";

            detail.SetPropertyValue("EID", eident);
            detail.SetPropertyValue("EFullName", FullName);

            return string.Empty;
        }
    }
}
