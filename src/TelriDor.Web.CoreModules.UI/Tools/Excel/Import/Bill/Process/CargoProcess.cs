/*
 * Validates and resolves the storage location of an imported bill row, writing the found id into
 * the row's CargoID. When the user setting for managing locations is off, any location code or
 * name on the row is rejected, and the warehouse's default location is looked up instead. That
 * lookup uses the bill's in, out or plain warehouse id, depending on the cargo type. When the
 * setting is on, the row's CargoCode is looked up in Bas_CargoType and must belong to the row's
 * KID warehouse. Failures return a message. Success returns null from Process but an empty string
 * from GetDefaultCargo, so callers should test with string.IsNullOrEmpty.
 */
using System.Data;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class CargoProcess : Process
    {
        public CargoProcess(IDbContext dbContext, ConfigInfo configInfo) : base(dbContext, configInfo) { }
        public string Process<T, U>(T bill,U detail, CargoType cargoType)
        {
            if (!UserConfigSetting.mngcargospace)
            {
                if (!string.IsNullOrEmpty(detail.GetStringValue("CargoCode")) ||
                    !string.IsNullOrEmpty(detail.GetStringValue("CargoName")))
                {
                    return "系统没有启用货位, 不能填写货位!";
                }
                // On this path Process hands back GetDefaultCargo's result unchanged, so success
                // here is an empty string rather than null.
                return GetDefaultCargo(bill,detail, cargoType);
            }
            if (string.IsNullOrEmpty(detail.GetStringValue("CargoCode")))
            {
                return "系统启用货位,货位不能为空!";
            }

            string strDefId = string.Empty;
            string strCargoName = string.Empty;
            string readCode = string.Empty;
            // Both lookup keys read the same CargoCode field. Only the column matched in the WHERE
            // clause and the label used in the message change.
            switch (_configInfo.BaseInfoKey)
            {
                case BaseInfoCheckerKey.ByCode:
                    strCargoName = "UserCode = @Value";
                    strDefId = "编号";
                    readCode = "CargoCode";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    strCargoName = "FullName = @Value";
                    strDefId = "名称";
                    readCode = "CargoCode";
                    break;
            }
            if (string.IsNullOrEmpty(detail.GetStringValue(readCode)))
                return string.Format("货位{0}不能为空!", strDefId);
            StringBuilder strSql = new StringBuilder(500);
            strSql.AppendFormat(" SELECT cargoid, kid ");
            strSql.AppendFormat(" FROM dbo.Bas_CargoType ");
            strSql.AppendFormat(" WHERE {0} ", strCargoName);
            // Matches in the row's own warehouse sort first, so when a code exists in several
            // warehouses SelectFirstRow returns the one in KID. For example, code A01 in
            // warehouses 3 and 5 with row KID 5 returns the warehouse-5 row and passes. The kid
            // check below fails only when no match lies in that warehouse.
            strSql.Append(" ORDER BY CASE WHEN kid = @KID THEN 0 ELSE 1 END ");

            SqlDbParameters para = new SqlDbParameters();
            para.Add("@Value", detail.GetStringValue(readCode));
            para.Add("@KID", detail.GetIntValue("KID"));
            IHashObject row = _dbContext.SelectFirstRow(strSql.ToString(), para);
            if (row == null)
            {
                return "货位不存在!";
            }
            // The first row can come from another warehouse only when the row's warehouse has no
            // location with this code.
            if (row.GetValue<int>("kid", 0) != detail.GetIntValue("KID"))
            {
                return "填写货位不属于填写仓库!";
            }
            int id = row.GetValue<int>("cargoid", 0);
            // A missing or zero cargoid is treated as an unusable record, even though a row was
            // found.
            if (id == 0)
            {
                return "货位信息有误!";
            }
            detail.SetPropertyValue("CargoID", id);
            return null;
        }

        private string GetDefaultCargo<T, U>(T bill, U detail, CargoType cargoType)
        {
            StringBuilder strSql = new StringBuilder(100);
            strSql.Append(" SELECT cargoid, kid ");
            strSql.Append(" FROM dbo.Bas_CargoType ");
            // Only a location flagged IsDefault in the chosen warehouse qualifies. If several are
            // flagged, SelectFirstRow takes the first.
            strSql.Append(" WHERE KID = @KID AND IsDefault = 1 ");
            string strTitle = string.Empty;
            string key = string.Empty;
            // CargoType.In reads the bill's KInID and Out reads KOutID. Any other value reads KID
            // and leaves strTitle empty, so the error message then carries no in/out prefix.
            switch (cargoType)
            {
                case CargoType.In:
                    strTitle = "入库";
                    key = "KInID";
                    break;
                case CargoType.Out:
                    strTitle = "出库";
                    key = "KOutID";
                    break;
                default:
                    key = "KID";
                    break;
            }
            SqlDbParameters para = new SqlDbParameters();
            para.Add("@KID", bill.GetIntValue(key));
            IHashObject row = _dbContext.SelectFirstRow(strSql.ToString(), para);
            if (row == null)
            {
                return string.Format("{0}仓库货位信息有误!", strTitle);
            }
            int id = row.GetValue<int>("cargoid", 0);
            if (id == 0)
            {
                return string.Format("{0}仓库货位信息有误!", strTitle);
            }
            // The default location id is written to the detail row, while the warehouse id was
            // read from the bill header.
            detail.SetPropertyValue("CargoID", id);
            return string.Empty;
        }
    }
}
