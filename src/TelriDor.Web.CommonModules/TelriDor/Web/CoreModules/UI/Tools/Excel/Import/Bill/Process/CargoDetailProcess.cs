/*
 * Resolves the storage location (货位) for one imported row within warehouse Kid and writes its id
 * and name into the row. When cargo-space management is off, or the row has no CargoInfo, it falls
 * back to GetDefaultCargo, which takes the warehouse's undeleted default location. Otherwise it
 * looks up Bas_CargoType by code or full name and rejects a location that is missing, in another
 * warehouse, deleted or has a zero cargoid. Success is signalled by null from the lookup path and
 * by an empty string from the default path.
 */
using Galbenia.Web.Script;
using System.Data;
using System.Text;

using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using Newtonsoft.Json.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 货位
    /// </summary>
    public class CargoDetailProcess : TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.Process
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="configInfo"></param>
        public CargoDetailProcess(IDbContext dbContext, ConfigInfo configInfo) : base(dbContext, configInfo) { }

        /// <summary>
        /// Process
        /// </summary>
        /// <param name="Kid"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string Process<U>(int Kid, U detail, CargoType cargoType = CargoType.None)
        {
            if (!UserConfigSetting.mngcargospace || string.IsNullOrEmpty(detail.GetStringValue("CargoInfo")))
            {
                return GetDefaultCargo(Kid, detail, cargoType);
            }

            string tip = string.Empty;
            string cmdText = string.Empty;
            string cmdWhere = string.Empty;
            // ByCode matches UserCode and ByFullName matches FullName, selected from the config.
            switch (_configInfo.BaseInfoKey)
            {
                case BaseInfoCheckerKey.ByCode:
                    cmdWhere = "UserCode = @Value";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    cmdWhere = "FullName = @Value";
                    break;
                default:
                    break;
            }

            var sbCommand = new StringBuilder(500);
            sbCommand.AppendFormat(" SELECT cargoid,fullname, kid,deleted ");
            sbCommand.AppendFormat(" FROM dbo.Bas_CargoType ");
            sbCommand.AppendFormat(" WHERE {0} ", cmdWhere);
            // Rows in the requested warehouse sort first; e.g. if code A1 exists in warehouses 3
            // and 5 and Kid is 5, the warehouse-5 row is returned.
            sbCommand.Append(" ORDER BY CASE WHEN kid = @KID THEN 0 ELSE 1 END ");


            var dbParameters = new SqlDbParameters();
            dbParameters.Add("@Value", detail.GetStringValue("CargoInfo"));
            dbParameters.Add("@KID", Kid);

            // The query has no deleted filter, so a disabled location can still come back here and
            // is then rejected with a specific message.
            var obj = _dbContext.SelectFirstRow(sbCommand.ToString(), dbParameters);

            if (obj == null)
            {
                return $"{_configInfo.tip}货位不存在!";
            }

            var dealInfos = obj as IHashObject;

            // The warehouse check comes before the deleted check and only fails when no row in
            // warehouse Kid matched at all, because of the ORDER BY.
            if (dealInfos.GetValue<int>("kid", 0) != Kid)
            {
                return "填写货位不属于填写仓库!";
            }
            else if (dealInfos.GetValue<int>("deleted", 0) == 1)
            {
                return "填写货位已停用!";
            }
            else
            {
                var CargoID = dealInfos.GetValue<int>("cargoid", 0);
                var fullName = dealInfos.GetValue<string>("fullname", "");
                // A cargoid of 0 means the column was null or zero, since 0 is also the GetValue
                // fallback.
                if (CargoID == 0)
                    return "货位信息有误!";

                detail.SetPropertyValue("CargoID", CargoID);
                detail.SetPropertyValue("CargoFullName", fullName);
            }
            return null;
        }

        /// <summary>
        /// 获取默认货位
        /// </summary>
        /// <typeparam name="U"></typeparam>
        /// <param name="Kid"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        private string GetDefaultCargo<U>(int Kid, U detail, CargoType cargoType)
        {
            // Only the undeleted row flagged IsDefault in warehouse Kid qualifies; if none exists,
            // the row gets an error instead of a location.
            StringBuilder cmdText = new StringBuilder(100);
            cmdText.Append(" SELECT cargoid, kid,fullname ");
            cmdText.Append(" FROM dbo.Bas_CargoType ");
            cmdText.Append(" WHERE KID = @KID AND IsDefault = 1 AND deleted = 0 ");

            string tip = string.Empty;
            SqlDbParameters dbParameters = new SqlDbParameters();
            dbParameters.Add("@KID", Kid);
            var dbHashObjects = _dbContext.SelectFirstRow(cmdText.ToString(), dbParameters);
            if (dbHashObjects == null)
            {
                return $"{tip}仓库货位信息有误!";
            }
            else
            {
                var CargoID = dbHashObjects.GetValue<int>("cargoid", 0);
                var fullName = dbHashObjects.GetValue<string>("fullname", "");
                if (CargoID == 0)
                    return $"{tip}仓库货位信息有误!";

                detail.SetPropertyValue("CargoID", CargoID);
                detail.SetPropertyValue("CargoFullName", fullName);
            }
            return string.Empty;
        }
    }
}
