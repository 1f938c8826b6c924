/*
 * Validates the trading or settlement unit named on an imported bill against Bas_BType and checks
 * that the operator may use it. The generic Process reads the unit code from the bill and may
 * restrict the lookup to customers or suppliers. It rejects units that are missing, deleted,
 * parent nodes or without a typeid. Unless the configured EID is 2, it also checks the unit's
 * typeid against F_GetManDetailBType for that employee, then writes the id into DealBID or BID.
 * The IHashObject overload runs the same checks on a raw row, takes the customer or supplier
 * filter from the sheet type, accepts a third unit kind and writes nothing back. Both return an
 * empty string on success.
 */
using System.Data;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class BtypeProcess : Process
    {
        /// <summary>
        /// 往来单位/结算单位
        /// </summary>
        public enum bType { Supply, Customer, All };

        /// <summary>
        /// Records which filter was actually applied, so every error message below can name a
        /// customer, a supplier, or neither.
        /// </summary>
        private enum bTypeType { All, Supply, Customer };

        public BtypeProcess(IDbContext dbContext, ConfigInfo _configInfo) : base(dbContext, _configInfo) { }

        public string Process<T>(T bill, bType btype, int btypeOrDealBtype)
        {
            string strDefId = string.Empty;
            //会话单位类型
            bTypeType userBTypeType = bTypeType.All;
            string bTypeName = string.Empty;
            string strKeyName = string.Empty;
            string readCode = string.Empty;
            // The unit kind decides which bill fields are used: KDealB reads DealBCode and writes
            // DealBID, and KBtype reads BtypeCode and writes BID. Any other value is rejected
            // before a query runs.
            switch (btypeOrDealBtype)
            {
                case (int)CommData.DictBtype.KDealB:
                    strDefId = "往来单位";
                    if (_configInfo.BaseInfoKey == BaseInfoCheckerKey.ByCode)
                        readCode = "DealBCode";
                    break;
                case (int)CommData.DictBtype.KBtype:// 默认保存 带出的单位
                    strDefId = "结算单位";
                    if (_configInfo.BaseInfoKey == BaseInfoCheckerKey.ByCode)
                        readCode = "BtypeCode";
                    break;
                default:
                    return "往来/结算单位类型有误!";
            }
            // Only the code lookup sets the WHERE clause and the "code" label used in the
            // empty-value message.
            switch (_configInfo.BaseInfoKey)
            {
                case BaseInfoCheckerKey.ByCode:
                    bTypeName = "UserCode = @Value";
                    strKeyName = "编号";
                    break;
            }
            string strBTypeId = bill.GetStringValue(readCode);

            if (string.IsNullOrEmpty(strBTypeId))
                return string.Format("{0}{1}不能为空!", strDefId, strKeyName);

            StringBuilder strSQL = new StringBuilder(500);
            strSQL.AppendFormat("SELECT typeid,bid,sonnum FROM Bas_BType WHERE {0} AND Deleted=0", bTypeName);
            //【应用中心】当前使用的单位类型
            if (UserConfigSetting.BtypeAll)
            {
                switch (btype)
                {
                    case bType.Customer:
                        strSQL.Append(" AND IsClient=1");
                        userBTypeType = bTypeType.Customer;
                        break;
                    case bType.Supply:
                        strSQL.Append(" AND IsClient=2");
                        userBTypeType = bTypeType.Supply;
                        break;
                }
            }
            IHashObject row = null;
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@Value", strBTypeId);
            row = _dbContext.SelectFirstRow(strSQL.ToString(), param);
            if (row == null)
            {
                // userBTypeType stays All unless a filter was added, so the message names a
                // customer or supplier only when the lookup was restricted. The default branch
                // covers Supply.
                switch (userBTypeType)
                {
                    case bTypeType.Customer:
                        return string.Format("{0}  客户不存在或停用!", strDefId);
                    case bTypeType.All:
                        return string.Format("{0} 不存在或停用!", strDefId);
                    default:
                        return string.Format("{0}  供货商不存在或停用!", strDefId);
                }
            }

            // A non-zero sonnum marks a parent node, which cannot be put on a bill.
            if (row.GetValue<int>("sonnum") != 0)
            {
                switch (userBTypeType)
                {
                    case bTypeType.Customer:
                        return string.Format("{0} 客户不能为父节点!", strDefId);
                    case bTypeType.All:
                        return string.Format("{0} 不能为父节点!", strDefId);
                    default:
                        return string.Format("{0}: 供货商不能为父节点!", strDefId);
                }
            }
            string strTypeId = row.GetValue("typeid", string.Empty);
            int id = row.GetValue<int>("bid", 0);
            if (string.IsNullOrEmpty(strTypeId))
            {
                switch (userBTypeType)
                {
                    case bTypeType.Customer:
                        return string.Format("{0} 客户信息不合法!", strDefId);
                    case bTypeType.All:
                        return string.Format("{0} 信息不合法!", strDefId);
                    default:
                        return string.Format("{0} 供货商信息不合法!", strDefId);
                }
            }

            // An EID of 2 skips the permission query entirely, and any other value must pass it.
            if (_configInfo.EID != 2)
            {
                // Setting Length to 0 empties the builder for reuse. A new parameter set is built
                // because the second query uses different parameter names.
                strSQL.Length = 0;
                // This only tests existence: a row comes back when the employee's permitted units
                // include this typeid.
                strSQL.Append(" SELECT TOP 1 1 FROM F_GetManDetailBType(@eid) WHERE TypeId=@typeid");

                param = new SqlDbParameters();
                param.Add("@eid", _configInfo.EID);
                param.Add("@typeid", strTypeId);

                row = _dbContext.SelectFirstRow(strSQL.ToString(), param);
                if (row == null)
                {
                    switch (userBTypeType)
                    {
                        case bTypeType.Customer:
                            return string.Format("{0} 当前操作员不具备该客户的权限!", strDefId);
                        case bTypeType.All:
                            return string.Format("当前操作员不具备该{0}的权限!", strDefId);
                        default:
                            return string.Format("{0} 当前操作员不具备该供货商的权限!", strDefId);
                    }
                }
            }

            // The id is written only after every check passes, so a rejected bill keeps its
            // previous DealBID or BID.
            switch (btypeOrDealBtype)
            {
                case (int)CommData.DictBtype.KDealB:
                    bill.SetPropertyValue("DealBID", id);
                    break;
                case (int)CommData.DictBtype.KBtype:// 默认保存 带出的单位
                    bill.SetPropertyValue("BID", id);
                    break;
            }
            return string.Empty;
        }
        #region 重载 导入
        public string Process(IHashObject row, int btypeOrDealBtype, ExcelType excelType)
        {
            string strDefId = string.Empty;
            string bTypeName = string.Empty;
            string strKeyName = string.Empty;
            string readCode = string.Empty;
            // Unlike the generic overload, these kinds always read their code field, with no
            // dependence on the lookup key.
            switch (btypeOrDealBtype)
            {
                case (int)CommData.DictBtype.KDealB:
                    strDefId = "往来单位";
                    readCode = "DealBCode";
                    break;
                case (int)CommData.DictBtype.KBtype:// 默认保存 带出的单位
                    strDefId = "结算单位";
                    readCode = "BtypeCode";
                    break;
                // The Supply kind reads the same BtypeCode column as KBtype but uses a generic
                // label in its messages.
                case (int)CommData.DictBtype.Supply:// 销售退货关联单据 没有关联单据
                    strDefId = "单位";
                    readCode = "BtypeCode";
                    break;
                default:
                    return "往来/结算单位类型有误!";
            }

            bTypeName = "UserCode = @Value";
            strKeyName = "编号";

            string strBTypeId = row.GetValue(readCode, "");

            if (string.IsNullOrEmpty(strBTypeId))
                return string.Format("{0}{1}" + "不能为空!", strDefId, strKeyName);

            StringBuilder strSQL = new StringBuilder(500);
            strSQL.AppendFormat("SELECT typeid,bid,sonnum FROM Bas_BType WHERE {0} AND Deleted=0", bTypeName);
            // Here the filter depends on the sheet type when BtypeAll is false. Wholesale sale,
            // sale-return and the listed online return order sheets require IsClient=1, the buying
            // sheets require IsClient=2, and any other sheet adds no condition.
            if (!UserConfigSetting.BtypeAll)
            {
                switch (excelType)
                {
                    case ExcelType.WholeSaleSheet:
                    case ExcelType.WholeSaleBackSheet:
                    case ExcelType.线上发货退货订单:
                        strSQL.Append(" AND IsClient=1");
                        break;
                    case ExcelType.WholeBuySheet:
                    case ExcelType.WholeBuyBackSheet:
                    case ExcelType.线上采购退货订单:
                        strSQL.Append(" AND IsClient=2");
                        break;
                }
            }
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@Value", strBTypeId);
            IHashObject pRow = _dbContext.SelectFirstRow(strSQL.ToString(), param);
            if (pRow == null)
            {
                return string.Format("{0}不存在或停用!", strDefId);
            }
            if (pRow.GetValue<int>("sonnum") != 0)
            {
                return string.Format("{0}不能为父节点!", strDefId);
            }
            string strTypeId = pRow.GetValue("typeid", string.Empty);
            int id = pRow.GetValue<int>("bid", 0);
            if (string.IsNullOrEmpty(strTypeId))
            {
                return string.Format("{0}信息不合法!", strDefId);
            }
            if (_configInfo.EID != 2)
            {
                // pRow is cleared and the builder and parameters rebuilt so the permission query's
                // result is judged on its own.
                pRow = null;
                strSQL.Length = 0;
                strSQL.Append(" SELECT TOP 1 1 FROM F_GetManDetailBType(@eid) WHERE TypeId=@typeid");
                param = new SqlDbParameters();
                param.Add("@eid", _configInfo.EID);
                param.Add("@typeid", strTypeId);
                pRow = _dbContext.SelectFirstRow(strSQL.ToString(), param);
                if (pRow == null)
                {
                    return string.Format("当前操作员不具备该{0}的权限!", strDefId);
                }
            }
            // Success returns an empty string. The resolved bid is read but not stored by this
            // overload.
            return string.Empty;
        }
        #endregion
    }
}
