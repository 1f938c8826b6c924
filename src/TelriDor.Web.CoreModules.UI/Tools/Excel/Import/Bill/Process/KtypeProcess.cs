/*
 * Validates a warehouse reference on an imported bill row and, when valid, writes the warehouse's
 * ID and stock settings onto the entity. The configured key mode picks the lookup column, and the
 * stock type picks which entity property holds the warehouse key. The value is checked against
 * Bas_Stock: the warehouse must exist, not be deleted, be a leaf, have a type ID and belong to the
 * bill's branch. Optional checks for an opened period and for stock permission follow. The method
 * returns the first failing check's message, or null once the entity is updated.
 */
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using JalviTec.ORM;
using Galbenia.Web;
using TelriDor.DbConnection;
using TelriDor.Web.Core;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary> 仓库处理类 </summary>
    public class KtypeProcess : Process
    {
        /// <summary> 初始化 </summary>
        public KtypeProcess(IDbContext dbContext, ConfigInfo configInfo)
            : base(dbContext, configInfo)
        { }

        /// <summary> 处理对象 </summary>
        public string Process<T>(T entity, StockType stockType, int billSID = 0, bool isIniBill = true)
        {
            // These stay null or empty unless BaseInfoKey is ByCode or ByFullName. Both modes
            // share the K{0}Code template, so only the SQL filter and the message word differ.
            string where = null;
            string keyValueText = null;
            string keyName = string.Empty;

            string columnIDName = string.Empty;
            switch (_configInfo.BaseInfoKey)
            {
                case BaseInfoCheckerKey.ByCode:
                    where = "UserCode = @Value";
                    keyValueText = "编号";
                    keyName = "K{0}Code";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    where = "FullName = @Value";
                    keyValueText = "名称";
                    keyName = "K{0}Code";
                    break;
            }

            var billTypeName = string.Empty;
            // The {0} placeholder is filled per stock type. In and DetailIn read KInCode and write
            // KInID, and the Out variants use KOut. None reads KtypeCode and writes KID. Detail
            // ignores the template and reads KTypeInfo.
            switch (stockType)
            {
                case StockType.In:
                    billTypeName = "入库";
                    keyName = string.Format(keyName, "In");
                    columnIDName = "KInID";
                    break;
                case StockType.Out:
                    billTypeName = "出库";
                    keyName = string.Format(keyName, "Out");
                    columnIDName = "KOutID";
                    break;
                case StockType.DetailIn:
                    billTypeName = "明细入库";
                    keyName = string.Format(keyName, "In");
                    columnIDName = "KInID";
                    break;
                case StockType.DetailOut:
                    billTypeName = "明细出库";
                    keyName = string.Format(keyName, "Out");
                    columnIDName = "KOutID";
                    break;
                case StockType.None:
                    billTypeName = string.Empty;
                    keyName = string.Format(keyName, "type");
                    columnIDName = "KID";
                    break;
                case StockType.Detail:
                    billTypeName = string.Empty;
                    keyName = "KTypeInfo";
                    columnIDName = "KID";
                    break;
            }

            string keyValue = entity.GetStringValue(keyName);

            if (string.IsNullOrEmpty(keyValue))
            {
                return string.Format("{0}仓库{1}不能为空!", billTypeName, keyValueText);
            }

            if (keyValue == "全部仓库")
            {
                return string.Format("{0}仓库{1}不能为\"全部仓库\"", billTypeName, keyValueText);
            }


            var sqlText = new StringBuilder(500);
            sqlText.Append(" SELECT sid,kid,typeid,sonnum,AllowNegativeStock,fullname ");
            sqlText.Append(" FROM dbo.Bas_Stock ");
            // The filter text comes only from the fixed choices above, and the user's value enters
            // through @Value. Deleted=0 makes a deleted warehouse report as missing.
            sqlText.AppendFormat(" WHERE {0} AND Deleted=0", where);

            var parameters = new SqlDbParameters();
            parameters.Add("@Value", keyValue);
            var row = _dbContext.SelectFirstRow(sqlText.ToString(), parameters);
            if (row == null)
            {
                return string.Format(_configInfo.tip + "{0}仓库不存在或停用!", billTypeName);
            }

            // A nonzero sonnum means the warehouse has child nodes, and only leaf warehouses are
            // accepted.
            if (row.GetValue<int>("sonnum") != 0)
            {
                return string.Format("{0}仓库不能为父节点!", billTypeName);
            }

            var kTypeID = row.GetValue<string>("typeid", string.Empty);
            var allowNegativeStock = row.GetValue<bool>("allownegativestock", false);
            var kid = row.GetValue<int>("kid", 0);
            var kFullName = row.GetValue<string>("fullname", "");
            if (string.IsNullOrEmpty(kTypeID))
            {
                return string.Format("{0}仓库信息不合法!", billTypeName);
            }

            var sid = row.GetValue<int>("sid", 0);
            // The branch to match is the entity's SID, or 0 when it is absent, unless billSID is
            // nonzero. For example, an entity SID of 3 with billSID 5 is compared against 5.
            var billSIDVal = entity.GetIntValue("SID") ?? 0;
            if (billSID != 0)
            {
                billSIDVal = billSID;
            }
            // A warehouse sid of 0 is reported as a broken branch link before ownership is
            // compared.
            if (sid == 0)
            {
                return string.Format("{0}仓库关联分支机构信息错误!", billTypeName);
            }
            else if (sid != billSIDVal)
            {
                return string.Format("{0}仓库不属于所填分支机构!", billTypeName);
            }

            //根据系统参数设置判断是否所属期已开帐
            if (isIniBill)
            {
                // Setting Length to 0 reuses the builder. The query only tests whether a config
                // row with ConfigNo 1 and Value 1 exists for the warehouse's branch.
                sqlText.Length = 0;
                sqlText.Append("SELECT TOP 1 1 ");
                sqlText.Append("FROM Sys_SType_UserConfig a INNER JOIN Bas_SType b ON  a.SID = b.SID ");
                sqlText.Append("WHERE a.ConfigNo = 1 AND a.Value = 1 AND a.SID = @SID  ");

                parameters = new SqlDbParameters();
                parameters.Add("@SID", sid);

                row = null;
                row = _dbContext.SelectFirstRow(sqlText.ToString(), parameters);
                if (row != null)
                {
                    // Either message rejects the row; the version check only chooses between
                    // branch-level and system-wide wording.
                    if (VersionInfo.IsS9Version())
                    {
                        return string.Format("{0}仓库所在分支机构已开帐!", billTypeName);
                    }
                    else
                    {
                        return "系统已开账!";
                    }
                }
            }

            // The permission lookup runs for every EID except 2. F_STock_Line must return a row
            // for this KID, or the warehouse is rejected.
            if (_configInfo.EID != 2)
            {
                row = null;
                sqlText.Length = 0;
                sqlText.Append(" SELECT TOP 1 1 FROM F_STock_Line(@EID) WHERE KID=@KID");

                parameters = new SqlDbParameters();
                parameters.Add("@EID", _configInfo.EID);
                parameters.Add("@KID", kid);

                row = _dbContext.SelectFirstRow(sqlText.ToString(), parameters);
                if (row == null)
                {
                    return string.Format("该仓库不在权限范围内!", billTypeName);
                }
            }

            // The entity is written only after all checks pass, so a rejected row leaves it
            // untouched.
            entity.SetPropertyValue(columnIDName, kid);
            entity.SetPropertyValue("AllowNegativeStock", allowNegativeStock);

            // Only the Detail types also store the full name, each under its own property name.
            if (stockType == StockType.Detail)
            {
                entity.SetPropertyValue("KFullName", kFullName);
            }
            else if (stockType == StockType.DetailOut)
            {
                entity.SetPropertyValue("KOutFullName", kFullName);
            }
            else if (stockType == StockType.DetailIn)
            {
                entity.SetPropertyValue("KInFullname", kFullName);
            }
            return null;
        }
    }
}
