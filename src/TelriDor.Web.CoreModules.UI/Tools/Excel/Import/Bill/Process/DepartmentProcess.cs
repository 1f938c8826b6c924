/*
 * Resolves a bill's department to its DID, looking it up by code or by full name according to
 * configInfo.BaseInfoKey and reading the value from the bill's DepartmentCode or DFullName. The
 * department must exist, must not be deleted, must be a leaf and must have a typeid. Unless the
 * operator's EID is 2, the operator must also be granted that typeid. On success, DID is written
 * into the bill and null is returned; any other return value is the error message, and the bill is
 * left unchanged.
 */
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// Resolves the bill's department to a leaf record the operator may use, and sets DID.
    /// </summary>
    public class DepartmentProcess : Process
    {
        public DepartmentProcess(IDbContext dbContext, ConfigInfo configInfo) : base(dbContext, configInfo) { }

        public string Process<T>(T bill)
        {
            string strDepartmentName = null;
            string strDefId = null;
            string readCode = string.Empty;
            switch (_configInfo.BaseInfoKey)
            {
                case BaseInfoCheckerKey.ByCode:
                    strDepartmentName = "UserCode = @Value";
                    strDefId = "编号";
                    readCode = "DepartmentCode";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    strDepartmentName = "FullName = @Value";
                    strDefId = "名称";
                    readCode = "DFullName";
                    break;
            }
            string strFullName = bill.GetStringValue(readCode);
            //判断名称不为空
            if (string.IsNullOrEmpty(strFullName))
                return string.Format("部门{0}不能为空", strDefId);

            // Deleted departments are filtered out here, so they report as not existing.
            string strSQL = string.Format(" SELECT sonnum,did,typeid FROM Bas_Department WHERE {0} AND Deleted=0 ", strDepartmentName);

            SqlDbParameters para = new SqlDbParameters();
            para.Add("@Value", strFullName);

            // Only the first matching row is used.
            IHashObject row = _dbContext.SelectFirstRow(strSQL, para);
            if (row == null)
            {
                return "部门不存在或停用";
            }
            // A non-zero sonnum marks a department with children, and only leaf departments are
            // accepted.
            if (row.GetValue<int>("sonnum") != 0)
            {
                return "部门不能为父节点!";
            }

            string strTypeid = row.GetValue("typeid", string.Empty);
            // did is read with a default of 0.
            int intDid = row.GetValue<int>("did", 0);
            //判断是否成功读取部门信息
            if (strTypeid == string.Empty)
            {
                return "部门信息读取错误";
            }
            // EID 2 skips the permission check; every other operator must find the department's
            // typeid in F_DType_Line.
            if (_configInfo.EID != 2)
            {
                row = null;
                strSQL = " SELECT TOP 1 1 FROM F_DType_Line(@EID) WHERE TypeId=@typeid";
                para = new SqlDbParameters();
                para.Add("@EID", _configInfo.EID);
                para.Add("@typeid", strTypeid);
                row = _dbContext.SelectFirstRow(strSQL, para);
                if (row == null)
                {
                    return "当前操作员不具备部门权限";
                }
            }
            // DID is set only after every check passes.
            bill.SetPropertyValue("DID", intDid);
            return null;

        }
    }
}
