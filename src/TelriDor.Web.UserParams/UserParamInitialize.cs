/*
 * Builds, for each configuration module, the list of XML control elements a page renders from
 * column settings read from the database. A caller passes the page's module elements and a map
 * from its own keys to database module IDs. One of the two XElementList methods queries the rows,
 * remaps them to the caller's keys, orders them by ShowOrder and hands each group, with its module
 * element, to ConfigModel. Results land in the public ConfigModelXElement dictionary and, on the
 * user-param path, in ConfigModelExpression. Each call replaces that dictionary, so callers read
 * it after the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TelriDor.Web.UserParams;
using System.Data;
using TelriDor.DbConnection;
using Galbenia.Web.Script;

namespace TelriDor.Web.UserParams
{
    public class UserParamInitialize
    {
        /// <summary>
        /// 配置文件字典
        /// </summary>
        public IDictionary<int, List<XElement>> ConfigModelXElement;
        /// <summary>
        /// 配置方案模块表达式
        /// </summary>
        public IDictionary<int, string> ConfigModelExpression;
        /// <summary>
        /// 是否系统方案模式
        /// </summary>
        public bool IsSystemPlan;


        /// <summary>
        /// Constructing an instance already queries the database through IsSystemPlanConfig, so an
        /// IDbContextFactory must be resolvable at that point.
        /// </summary>
        public UserParamInitialize()
        {
            this.IsSystemPlan = this.IsSystemPlanConfig();
        }

        /// <summary>
        /// 方案
        /// </summary>
        /// <param name="configModules"></param>
        /// <param name="configID"></param>
        public void XElementListByUserParam(List<XElement> configModules, IDictionary<int, int> configID)
        {
            // The dictionary is reset before the null check, so an early return leaves it empty,
            // while ConfigModelExpression keeps its previous value until it is reset further down.
            this.ConfigModelXElement = new Dictionary<int, List<XElement>>();
            List<UserParamFieldDto> userParam = this.GetLoginUserParam(configID.Values.ToList());
            if (null == userParam)
            {
                return;
            }
            userParam.ForEach(item =>
            {
                // Rows come back keyed by database module ID and are remapped to the caller's key;
                // with configID {10→501}, a row for 501 becomes 10. First throws if no entry has
                // that value, and if two keys share a value the first one enumerated wins.
                item.ConfigModuleID = configID.First(id => id.Value == item.ConfigModuleID).Key;
            });
            IDictionary<int, List<UserParamFieldDto>> UserParamOrderSetting = new Dictionary<int, List<UserParamFieldDto>>();
            this.ConfigModelExpression = new Dictionary<int, string>();
            userParam.GroupBy(item => item.ConfigModuleID).ToList().ForEach(item =>
             {
                 // Each key's rows are sorted by ShowOrder ascending, and OrderBy is stable, so
                 // rows with equal ShowOrder keep their query order.
                 UserParamOrderSetting.Add(item.Key, item.ToList().OrderBy(node => node.ShowOrder).ToList());
                 var Expression = item.ToList().Where(expression => !string.IsNullOrEmpty(expression.Expression)).ToList();
                 if (null != Expression && Expression.Count > 0)
                 {
                     // Columns with an empty or null Expression are skipped. Qty with "a*b" and
                     // Total with "c" give "Qty=a*b;Total=c", and a key with no expressions gets
                     // no entry.
                     this.ConfigModelExpression.Add(item.Key, string.Join(";", Expression.Select(node => node.ColumnName + "=" + node.Expression).ToList()));
                 }
             });
            for (int i = 0; i < configModules.Count; i++)
            {
                // Every module element needs a numeric ConfigID attribute: int.Parse throws on a
                // non-number, and a missing attribute fails on .Value.
                int ConfigID = int.Parse(configModules[i].Attribute("ConfigID").Value);
                var XElementList = new List<XElement>();
                var UserParamOrder = UserParamOrderSetting.Where(item => item.Key == ConfigID);
                // Modules with no settings rows are left unchanged and get no entry in
                // ConfigModelXElement.
                if (null != UserParamOrder && UserParamOrder.Count() != 0)
                {
                    ConfigModel configModel = new ConfigModel(UserParamOrder.FirstOrDefault().Value, configModules[i]);
                    if (configModel.IsBasModule)
                    {
                        // Basic-info modules are rewritten in place inside the caller's
                        // configModules list and are not added to ConfigModelXElement.
                        configModel.DealBasModulXElement();
                        configModules[i] = configModel._xElement;
                    }
                    else
                    {
                        XElementList = configModel.CreateMoldelXElement();
                            var existColumn = XElementList.Where(item => null != item.Attribute("DataField") || null != item.Attribute("ID"));
                            List<string> existDataField = null;
                            if (null != existColumn && existColumn.Count() > 0)
                            {
                                // A child's matching key is its DataField attribute if present,
                                // otherwise its ID.
                                existDataField = existColumn.Select(item => (null != item.Attribute("DataField")) ? item.Attribute("DataField") : item.Attribute("ID")).Select(item => item.Value).ToList();
                            }
                            // An original child is appended after the generated ones unless a
                            // generated element has the same key. Children with neither attribute
                            // are always kept, and if no generated element has a key, every child
                            // is kept. For example, with generated DataField "Qty", a child with
                            // ID "Qty" is dropped and one with DataField "Price" is appended.
                            var notExistColumn = configModules[i].Elements().Where(item => (null == item.Attribute("DataField") && null == item.Attribute("ID")) || null == existDataField || !existDataField.Contains(((null != item.Attribute("DataField")) ? item.Attribute("DataField") : item.Attribute("ID")).Value)).ToList();
                            if (null != notExistColumn && notExistColumn.Count() > 0)
                            {
                                notExistColumn.ForEach(item =>
                                {
                                    XElementList.Add(item);
                                });
                            }
                            // Add throws if two module elements carry the same ConfigID.
                            this.ConfigModelXElement.Add(ConfigID, XElementList);
                    }
                }
            }
        }
        /// <summary>
        /// 自定义参数
        /// </summary>
        /// <param name="configModules"></param>
        /// <param name="configID"></param>
        public void XElementListByUserDefine(List<XElement> configModules, IDictionary<int, int> configID)
        {
            // Follows the same load, remap and group steps as XElementListByUserParam, but builds
            // no expressions and has no basic-info branch, and the generated list is stored
            // without merging in the module's original children.
            this.ConfigModelXElement = new Dictionary<int, List<XElement>>();
            List<UserParamFieldDto> UserDefine = this.GetUserDefine(configID.Values.ToList());
            if (null == UserDefine)
            {
                return;
            }
            UserDefine.ForEach(item =>
            {
                item.ConfigModuleID = configID.First(id => id.Value == item.ConfigModuleID).Key;
            });
            IDictionary<int, List<UserParamFieldDto>> UserParamOrderSetting = new Dictionary<int, List<UserParamFieldDto>>();
            UserDefine.GroupBy(item => item.ConfigModuleID).ToList().ForEach(item =>
            {
                UserParamOrderSetting.Add(item.Key, item.ToList().OrderBy(node => node.ShowOrder).ToList());
            });
            for (int i = 0; i < configModules.Count; i++)
            {
                // Same parse as above: a missing or non-numeric ConfigID attribute throws.
                int ConfigID = int.Parse(configModules[i].Attribute("ConfigID").Value);
                var XElementList = new List<XElement>();
                var UserParamOrder = UserParamOrderSetting.Where(item => item.Key == ConfigID);
                if (null != UserParamOrder && UserParamOrder.Count() != 0)
                {
                    ConfigModel configModel = new ConfigModel(UserParamOrder.FirstOrDefault().Value, configModules[i]);
                    XElementList = configModel.CreateMoldelXElement();
                    this.ConfigModelXElement.Add(ConfigID, XElementList);
                }
            }
        }

        /// <summary>
        /// 方案控件字段
        /// </summary>
        /// <param name="configModuleIDs"></param>
        /// <returns></returns>
        private List<UserParamFieldDto> GetLoginUserParam(List<int> configModuleIDs)
        {
            // The IDs go into a one-column table passed to the stored procedure as a single
            // parameter, together with the session's EID as the operator.
            DataTable ConfigIDTable = new DataTable();
            ConfigIDTable.Columns.Add("ID");
            foreach (int id in configModuleIDs)
            {
                DataRow newRow = ConfigIDTable.NewRow();
                newRow["ID"] = id;
                ConfigIDTable.Rows.Add(newRow);
            }
            var dbparameters = new SqlDbParameters();
            dbparameters.Add("@OperatorId", SessionManager.EID);
            dbparameters.Add("@ConfigID", ConfigIDTable);
            using (var dbContext = Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.Query<UserParamFieldDto>("Web_PageUserParam", dbparameters, null, true, null, CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// 设置界面自定义列
        /// </summary>
        /// <param name="configModuleIDs"></param>
        /// <returns></returns>
        private List<UserParamFieldDto> GetUserDefine(List<int> configModuleIDs)
        {
            // Only columns with IsDisplay=1 are returned. IsModifiable is computed as 1 when the
            // column has no related FromField and 0 otherwise, and DisplayField comes from
            // UserDefineColumnName.
            string sql = @"
                SELECT
                    cm.ConfigModuleID,
                    scu.ColumnID,
                    cm.BillType,
                    cm.ModuleType,
                    cm.DetailPart,
                    cd.ColumnName,
                    scu.DefaultName,
                    scu.DisplayName,
                    scu.ShowOrder,
                    dtype.DataTypeID,
                    dtype.DataTypeName,
                    scu.IsDisplay,
                    scu.IsMustInput,
                    CASE WHEN scr.FromField IS NULL THEN 1 ELSE 0 END AS IsModifiable,
                    scr.FromField AS FromField,
                    cd.UserDefineColumnName AS DisplayField
                FROM  dbo.Sys_Column_UserDefine scu
                INNER JOIN dbo.Sys_Column_ConfigMoudle cm ON cm.ConfigModuleID=scu.ConfigModuleID
                INNER JOIN Sys_Column_UserDefineDisplayName cd ON  scu.ColumnID=cd.ColumnID
                LEFT JOIN dbo.Sys_Column_UserDefine_DataType dtype ON dtype.DataTypeID=scu.DataTypeID
                LEFT JOIN dbo.Sys_Column_FromBaseInfo scf ON scu.ColumnID = scf.ColumnID AND scu.ConfigModuleID = scf.ConfigModuleID
                LEFT JOIN Sys_Column_RelativeBaseInfo scr ON scf.FromColumnID=scr.FromColumnID
                WHERE cm.ConfigModuleID IN ({0})
                    AND scu.IsDisplay=1";
            using (var dbContext = Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The IDs are comma-joined into the IN list via string.Format, so configModuleIDs
                // must not be empty or the IN list is left blank.
                return dbContext.Query<UserParamFieldDto>(string.Format(sql, string.Join(",", configModuleIDs))).ToList();
            }

        }

        /// <summary>
        /// 是否为非自定义模式
        /// </summary>
        /// <returns></returns>
        private bool IsSystemPlanConfig()
        {
            string sql = "SELECT value FROM sys_userconfig WHERE ConfigName='IfUserParamSetting'";
            using (var dbContext = Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObject result = dbContext.SelectFirstRow(sql);
                // A missing IfUserParamSetting row or a value of 0 counts as system-plan mode
                // (true); any other value gives false.
                if (null == result || result.GetValue<int>("value") == 0)
                {
                    return true;
                }
                return false;
            }
        }

    }
}
