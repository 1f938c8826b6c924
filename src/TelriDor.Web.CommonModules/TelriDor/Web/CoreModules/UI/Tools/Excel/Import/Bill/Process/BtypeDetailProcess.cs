/*
 * Checks the trading-unit reference on one imported bill row and, when it passes, writes the
 * unit's id and name back into that row. It searches Bas_BType for the row's DealBInfo text,
 * matching by code or by full name as the config's BaseInfoKey chooses. The search can be narrowed
 * to customers, suppliers or outsourcing units. The checks run in order: the unit must exist, must
 * be a leaf, must have a typeid, and unless EID is 2 the operator must have it in
 * F_GetManDetailBType. Each failure returns a Chinese message worded for the unit kind. An empty
 * string means success.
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
    /// 送貨單位
    /// </summary>
    public class BtypeDetailProcess : TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.Process
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="configInfo"></param>
        public BtypeDetailProcess(IDbContext dbContext, ConfigInfo configInfo) : base(dbContext, configInfo) { }

        /// <summary>
        /// Caller's choice of unit kind; All adds no IsClient filter to the query.
        /// </summary>
        public enum bType
        {
            Supply,
            Customer,
            All
        }

        /// <summary>
        /// 类型
        /// </summary>
        private enum bTypeType
        {
            /// <summary>
            /// Records which filter was actually applied, and so which wording the error messages
            /// use; it stays All when no IsClient filter was added.
            /// </summary>
            All,
            Supply,
            Customer
        }

        /// <summary>
        /// Process
        /// </summary>
        /// <param name="detail"></param>
        /// <param name="btype"></param>
        /// <param name="btypeOrDealBtype"></param>
        /// <returns></returns>
        public string Process<T>(T detail, bType btype = bType.All, int btypeOrDealBtype = 0)
        {
            string tip = string.Empty;
            string cmdText = string.Empty;
            string cmdWhere = string.Empty;

            string bInfoName = string.Empty;
            bTypeType bTypeType = bTypeType.All;

            string cmdWhereByBaseInfoKey = null;
            string tipByBaseInfoKey = null;
            // ByCode matches UserCode and ByFullName matches FullName; tipByBaseInfoKey is the
            // word put into error messages, and any other key leaves both null.
            switch (_configInfo.BaseInfoKey)
            {
                case BaseInfoCheckerKey.ByCode:
                    cmdWhereByBaseInfoKey = "UserCode = @Value";
                    tipByBaseInfoKey = "编号";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    cmdWhereByBaseInfoKey = "FullName = @Value";
                    tipByBaseInfoKey = "名称";
                    break;
                default:
                    break;
            }


            var sbCommand = new StringBuilder(500);

            sbCommand.AppendFormat("SELECT typeid,bid,sonnum,FullName FROM Bas_BType WHERE {0} AND Deleted=0", cmdWhereByBaseInfoKey);
            // The global setting overrides the caller, so no IsClient filter applies and the
            // generic messages are used.
            if (UserConfigSetting.BtypeAll)
            {
                btype = bType.All;
            }
            switch (btype)
            {
                case bType.Customer:
                    sbCommand.Append(" AND IsClient=1");
                    bTypeType = bTypeType.Customer;
                    break;
                case bType.Supply:
                    sbCommand.Append(" AND IsClient=2");
                    bTypeType = bTypeType.Supply;
                    break;
                default:
                    break;
            }

            // For the outsourcing designation only rows flagged isoutsourcing qualify, and
            // bInfoName becomes the prefix in the generic messages.
            if (_configInfo.DesignaTion == "委外加工单位")
            {
                bInfoName = "委外加工";
                sbCommand.Append(" AND isoutsourcing = 1 ");
            }

            var dbParameters = new SqlDbParameters();
            dbParameters.Add("@Value", detail.GetStringValue("DealBInfo"));

            // Only the first returned row is used, so if several units share the code or name, the
            // one the database returns first is taken.
            var dealInfo = _dbContext.SelectFirstRow(sbCommand.ToString(), dbParameters);

            if (dealInfo == null)
            {
                switch (bTypeType)
                {
                    case bTypeType.Customer:
                        return string.Format("客户{0}不存在或停用!", tipByBaseInfoKey);
                    case bTypeType.Supply:
                        return $"供货商{tipByBaseInfoKey}不存在或停用!";
                    default:
                        return $"该{bInfoName}单位不存在或停用!";
                }
            }

            var dealInfos = dealInfo as IHashObject;

            // A nonzero sonnum means the unit has child nodes, and only leaf units may be assigned
            // to a bill.
            if (dealInfos.GetValue<int>("sonnum") != 0)
            {
                switch (bTypeType)
                {
                    case bTypeType.Customer:
                        return string.Format("客户{0}不能为父节点!", tipByBaseInfoKey);
                    case bTypeType.Supply:
                        return $"供货商{tipByBaseInfoKey}不能为父节点!";
                    default:
                        return $"该{bInfoName}单位不能为父节点!";
                }
            }
            else
            {
                var typeId = dealInfos.GetValue<string>("typeid", string.Empty);

                var dealBid = dealInfos.GetValue<int>("bid", 0);

                var fullName = dealInfos.GetValue<string>("fullname", "");
                switch (bTypeType)
                {
                    // The guards send Customer and Supply rows with an empty typeid to their own
                    // messages; every other case reaches default, which makes the same check with
                    // generic wording.
                    case bTypeType.Customer when string.IsNullOrEmpty(typeId):
                        return $"客户{tipByBaseInfoKey}信息不合法!";
                    case bTypeType.Supply when string.IsNullOrEmpty(typeId):
                        return $"供货商{tipByBaseInfoKey}信息不合法!";
                    default:
                        {
                            if (string.IsNullOrEmpty(typeId))
                            {
                                return $"该{bInfoName}单位信息不合法!";
                            }
                            break;
                        }
                }

                // An EID of 2 skips the permission query; any other value needs the unit's typeid
                // in the F_GetManDetailBType(@eid) result.
                if (_configInfo.EID != 2)
                {
                    // The builder is cleared and the parameters rebuilt so the permission query
                    // carries none of the first query's text or @Value binding.
                    dealInfos = null;
                    sbCommand.Clear();
                    sbCommand.Append(" SELECT TOP 1 1 FROM F_GetManDetailBType(@eid) WHERE TypeId=@typeid");
                    dbParameters = new SqlDbParameters();
                    dbParameters.Add("@eid", _configInfo.EID);
                    dbParameters.Add("@typeid", typeId);
                    dealInfo = _dbContext.SelectFirstRow(sbCommand.ToString(), dbParameters);

                    if (dealInfo == null)
                    {
                        switch (bTypeType)
                        {
                            case bTypeType.Customer:
                                return $"{tip} 当前操作员不具备该客户的权限!";
                            case bTypeType.All:
                                return $"当前操作员不具备该{tip}的权限!";
                            default:
                                return $"{tip} 当前操作员不具备该供货商的权限!";
                        }
                    }
                }

                // With the default of 0 the unit fills DealBID/DealBname, and any other value
                // fills BID/Bname, so one check serves either pair of row fields.
                if (btypeOrDealBtype == 0)
                {
                    detail.SetPropertyValue("DealBID", dealBid);
                    detail.SetPropertyValue("DealBname", fullName);
                }
                else
                {
                    detail.SetPropertyValue("BID", dealBid);
                    detail.SetPropertyValue("Bname", fullName);
                }

            }

            return string.Empty;
        }
    }
}
