/*
 * Turns the expanded-field settings of several base-information modules into lists of control
 * XElements. XElementListByUserDefine fetches all settings for the given key ids with one
 * stored-procedure call and tags each setting with the ConfigId of its key. It then groups the
 * settings and sorts them by ShowOrder. For each module element with a matching ConfigID
 * attribute, it builds the controls through ConfigModel and stores them in ConfigModelXElement
 * under that id.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Extensions;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.UserParam;

namespace TelriDor.Web.Core.UserParam
{
    /// <summary>
    /// 基础信息扩充字段 实体 转 控件XElement
    /// </summary>
    public class BaseInfoExpandConfig
    {
        /// <summary>
        /// 控件模型
        /// </summary>
        public IDictionary<string, List<XElement>> ConfigModelXElement;

        /// <summary>
        /// 构造方法
        /// </summary>
        public BaseInfoExpandConfig()
        {
            
        }

        /// <summary>
        /// 基础信息扩充字段 实体 转 控件XElement
        /// </summary>
        /// <param name="configModules"></param>
        /// <param name="configID"></param>
        public void XElementListByUserDefine(List<XElement> configModules, List<KeyModel> configID)
        {
            configModules = configModules ?? new List<XElement>();
            configID = configID ?? new List<KeyModel>();
            // ConfigModelXElement is replaced on every call, so the results of an earlier call are
            // lost.
            ConfigModelXElement = new Dictionary<string, List<XElement>>();

            List<UserParamFieldDto> userParam = this.GetBaseInfoConfig(configID.Select(item => item.KeyId).ToList());

            if (userParam == null) return;

            userParam.ForEach(item =>
            {
                // First throws if a returned setting's KeyID matches no KeyModel; both sides are
                // passed through ToEmptyTrim before comparing.
                item.ConfigModuleID = configID.First(id => id.KeyId.ToEmptyTrim() == item.KeyID.ToEmptyTrim()).ConfigId;
            });
            IDictionary<string, List<UserParamFieldDto>> UserParamOrderSetting = new Dictionary<string, List<UserParamFieldDto>>();

            userParam.GroupBy(g => g.ConfigModuleID).ToList().ForEach(item =>
            {
                // Sorting here fixes the order in which ConfigModel receives the fields, and so
                // the order of the generated controls.
                UserParamOrderSetting.Add(item.Key, item.ToList().OrderBy(node => node.ShowOrder).ToList());
            });

            for (int i = 0; i < configModules.Count; i++)
            {
                // Every module element needs a ConfigID attribute; without one, Attribute returns
                // null and reading Value throws.
                string ConfigID = configModules[i].Attribute("ConfigID").Value;

                if (ConfigID.IsNullOrEmpty())
                {
                    continue;
                }
                List<XElement> model = new List<XElement>();

                var listuserParam = UserParamOrderSetting.Where(item => item.Key == ConfigID);
                if (listuserParam == null || listuserParam.Count() == 0) continue;
                ConfigModel configModel = new ConfigModel(listuserParam.FirstOrDefault().Value, configModules[i]);
                model = configModel.CreateMoldelXElement();
                // Two module elements with the same ConfigID make Add throw on the second.
                ConfigModelXElement.Add(ConfigID, model);
            }
        }

        /// <summary>
        /// 获取基础信息子表【所有】基础信息扩充字段
        /// </summary>
        /// <param name="KeyId"></param>
        /// <returns></returns>
        List<UserParamFieldDto> GetBaseInfoConfig(List<string> KeyId)
        {
            SqlDbParameters param = new SqlDbParameters();
            // All key ids go in one comma-joined parameter, e.g. ["A","B"] becomes "A,B".
            param.Add("@KeyId", string.Join(",",KeyId));
            param.Add("@OperatorId", SessionManager.EID);
            using (var fxDb = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return fxDb.Query<UserParamFieldDto>("Web_GetBaseInfoExpand", param, commandType: CommandType.StoredProcedure).ToList();
            }
        }
    }

    /// <summary>
    /// 模型-参数类型
    /// </summary>
    public class KeyModel
    {
        /// <summary>
        /// 组件id
        /// </summary>
        public string KeyId { get; set; }

        /// <summary>
        /// 配置id
        /// </summary>
        public string ConfigId { get; set; }

    }
}
