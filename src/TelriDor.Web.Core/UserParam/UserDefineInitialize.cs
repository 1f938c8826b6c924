/*
 * Reads the ConfigID-bearing elements of a page and builds replacement control XML from user
 * parameter settings fetched through the Web_GetUserDefine stored procedure. ConfigModels caches
 * the elements once, and Initialize turns them into PageConfigIDEntity records. The two
 * XElementListByUserDefine methods clear and refill ConfigModelXElement with generated nodes for
 * each module. Before ConfigModel builds the nodes, settings are grouped by module and ordered by
 * ShowOrder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.Core.UserParam
{
    public class UserDefineInitialize
    {
        /// <summary>
        /// Maps a module's ConfigID, as read from its element, to the nodes ConfigModel generated
        /// for it; each XElementListByUserDefine call replaces the whole dictionary.
        /// </summary>
        public IDictionary<string, List<XElement>> ConfigModelXElement;

        private List<XElement> configModels;
        public IList<PageConfigIDEntity> ConfigItems { get; private set; }
        public XDocument RootDoc { get; set; }

        /// <summary>
        /// This lock is static, so the lazy load in ConfigModels is serialized across all
        /// instances, while each instance keeps its own cache.
        /// </summary>
        private static object obj = new object();
        public UserDefineInitialize(XDocument rootDoc)
        {
            RootDoc = rootDoc;
            ConfigModelXElement = new Dictionary<string, List<XElement>>(); 
            ConfigItems = new List<PageConfigIDEntity>();
        }
        /// <summary>
        /// 解析视图配置模块
        /// </summary>
        public void Initialize()
        {
            // Attributes that are missing on an element, or that fail conversion, come back as
            // null in the entity.
            ConfigItems = ConfigModels.Select(item => new PageConfigIDEntity()
            {
                LocalName = item.Name.LocalName,
                ID = getAttributeValue<string>(item, "ID"),
                DataField = getAttributeValue<string>(item, "DataField"),
                ConfigID = getAttributeValue<string>(item, "ConfigID")
            }).ToList();

        }

        /// <summary>
        /// Returns default(T) both when the attribute is absent and when Convert.ChangeType throws,
        /// so callers cannot tell the two cases apart.
        /// </summary>
        private T getAttributeValue<T>(XElement item, string key)
        {
            try
            {
                var attr = item.Attribute(key);
                if(attr == null)
                {
                    return default(T);
                }
                return (T)Convert.ChangeType(attr.Value, typeof(T));
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// 判断有些哪些配置Item需要用到用户参数设置 并替换
        /// </summary>
        /// <param name="configModules"></param>
        /// <param name="configItemsID"></param>
        public void XElementListByUserDefine(IList<XElement> configModules, IDictionary<string, string> configItemsID)
        {
            ConfigModelXElement = new Dictionary<string, List<XElement>>();
            //用户设置
            List<UserParamFieldDto> userParamItems = GetUserDefine(configItemsID.Values.ToList());
            if (userParamItems == null)
            {
                return;
            }
            IDictionary<string, List<UserParamFieldDto>> UserParamOrderSetting = new Dictionary<string, List<UserParamFieldDto>>();
            // Each module's settings are ordered by ShowOrder, so nodes are generated in display
            // order; orders 3, 1, 2 become 1, 2, 3.
            userParamItems.GroupBy(item => item.ConfigModuleID.ToString()).ToList().ForEach(item =>
            {
                UserParamOrderSetting.Add(item.Key, item.ToList().OrderBy(node => node.ShowOrder).ToList());
            });

            for (int i = 0; i < configModules.Count; i++)
            {
                // Every module must carry a ConfigID attribute, or reading Value fails.
                var configModuleID = configModules[i].Attribute("ConfigID").Value;
                var outID = configModuleID;
                // On a miss, TryGetValue sets outID to null, which matches no group key, so only
                // modules listed in configItemsID get nodes.
                if (configItemsID.TryGetValue(configModuleID, out outID))
                {
                    outID = configItemsID[configModuleID];
                }
                List<XElement> nodeList = new List<XElement>();
                var userParamItem = UserParamOrderSetting.Where(item => item.Key == outID);
                if(userParamItem != null &&  userParamItem.Count() != 0)
                {
                    ConfigModel model = new ConfigModel(userParamItem.FirstOrDefault().Value, configModules[i]);
                    nodeList = model.CreateMoldelXElement();
                    // The result is stored under the module's own ConfigID, not the mapped one:
                    // with configItemsID {101: 205}, settings for 205 land under key 101. Two
                    // modules with the same ConfigID make Add throw.
                    ConfigModelXElement.Add(configModuleID, nodeList);
                }
                
            }
        }


         /// <summary>
        /// 判断有些哪些配置Item需要用到用户参数设置 并替换
        /// </summary>
        /// <param name="configModules"></param>
        /// <param name="configID"></param>
        public void XElementListByUserDefineSpecil(XElement configModules, string configID)
        {
            ConfigModelXElement = new Dictionary<string, List<XElement>>();
            //用户设置
            List<UserParamFieldDto> userParamItems = GetUserDefine(configID);
            if (userParamItems == null)
            {
                return;
            }
            userParamItems.ForEach(item => {
                // Every setting is relabelled with configID, so grouping yields at most one group,
                // and the lookup below finds it whenever any setting came back.
                item.ConfigModuleID = configID;
            });
            IDictionary<string, List<UserParamFieldDto>> UserParamOrderSetting = new Dictionary<string, List<UserParamFieldDto>>();
            userParamItems.GroupBy(item => item.ConfigModuleID).ToList().ForEach(item =>
            {
                UserParamOrderSetting.Add(item.Key, item.ToList().OrderBy(node => node.ShowOrder).ToList());
            });
            var configModuleID = configID;
            List<XElement> nodeList = new List<XElement>();
            var userParamItem = UserParamOrderSetting.Where(item => item.Key == configModuleID);
            if(userParamItem == null || userParamItem.Count() == 0)
            {
                // When no settings come back, ConfigModelXElement stays empty.
                return;
            }
            ConfigModel model = new ConfigModel(userParamItem.FirstOrDefault().Value, configModules);
            nodeList = model.CreateMoldelXElement();
            ConfigModelXElement.Add(configModuleID, nodeList);
        }

        public List<XElement> ConfigModels
        {
            get
            {
                if (configModels == null)
                {
                    lock (obj)
                    {
                        if (configModels == null)
                        {
                            // The list is computed once per instance under double-checked locking;
                            // assigning RootDoc later does not refresh it.
                            configModels = RootDoc.Descendants().Where(node => node.Attribute("ConfigID") != null).ToList();
                        }
                    }
                }
                return configModels;
            }
        }

        /// <summary>
        /// 获取用户参数设置
        /// </summary>
        /// <param name="configModuleIDs"></param>
        /// <returns></returns>
        private List<UserParamFieldDto> GetUserDefine(List<string> configModuleIDs)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // IDs are comma-joined into one parameter, so 101 and 205 become 101,205.
            parameters.Add("@ConfigModuleID", String.Join(",", configModuleIDs));
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // ToList materializes the rows before the using block disposes the context.
                return dbcontext.Query<UserParamFieldDto>("Web_GetUserDefine", parameters, null, true, null, CommandType.StoredProcedure).ToList();
            }
        }

        private List<UserParamFieldDto> GetUserDefine(string configModuleIDs)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // Passes the single ID as is to the same procedure as the list overload.
            parameters.Add("@ConfigModuleID", configModuleIDs);
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbcontext.Query<UserParamFieldDto>("Web_GetUserDefine", parameters, null, true, null, CommandType.StoredProcedure).ToList();
            }
        }
    }
}
