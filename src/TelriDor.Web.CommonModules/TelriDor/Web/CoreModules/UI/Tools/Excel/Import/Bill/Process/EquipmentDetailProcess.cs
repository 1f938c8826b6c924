/*
 * Checks an imported bill detail's EQtypeInfo text against undeleted Bas_Equipment rows, matched
 * by user code or full name as BaseInfoKey selects. On success it copies the equipment id and full
 * name onto the detail as EquipmentID and EqFullName. The empty string signals success; any other
 * result is the error message for that row.
 */
using System.Data;
using System.Text;
using TelriDor.DbConnection;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class EquipmentDetailProcess : TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.Process
    {
        public EquipmentDetailProcess(IDbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo)
        {
        }

        public string Process<T>(T detail)
        {

            string str = string.Empty;
            string errorInfo = string.Empty;
            string condition = null;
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
            sqlScript.AppendFormat("SELECT typeid,equipmentid,sonnum,fullname,usercode FROM Bas_Equipment WHERE {0} AND Deleted=0", condition);
            var dbParams = new SqlDbParameters();
            dbParams.Add("@Value", detail.GetStringValue("EQtypeInfo"));
            // Only the first matching row is used, with lower-cased field names; when no row
            // matches, the not-found message is returned.
            var Equipment = this._dbContext.SelectFirstRow(sqlScript.ToString(), dbParams, fieldNameToLower: true);
            if (Equipment == null) return "该设备不存在或停用!";
            int sonNum = Equipment.GetValue("sonnum", 0);
            // A row with a non-zero sonnum is rejected before any property is written, so a failed
            // check leaves the detail unchanged.
            if (sonNum != 0) return "该设备不能为父节点!";

            string typeid = Equipment.GetValue("typeid", string.Empty);
            int equipmentidI = Equipment.GetValue("equipmentid", 0);
            string FullName = Equipment.GetValue("fullname", "");
            if (string.IsNullOrEmpty(typeid)) return "设备信息不合法!";

            detail.SetPropertyValue("EquipmentID", equipmentidI);
            detail.SetPropertyValue("EqFullName", FullName);

            return string.Empty;
        }
    }
}
