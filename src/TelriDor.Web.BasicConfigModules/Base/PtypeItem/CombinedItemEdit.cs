/*
 * Backs the page that edits combined items and saves every combination of chosen item ids as one
 * combined item each. Initialize copies the page parameters into a hash and publishes it in
 * Context under "CombinedItem". Save is the web method: it receives a category id and a list of
 * comma-separated id groups. combineItemId parses those groups, and the recursive Iterate builds
 * their Cartesian product. Save then inserts one DTO per combination through IPtypeItemService.
 * After a successful insert, and only when the all-channel setting is on, it sends a push message.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BasicConfigModules.Base.PtypeItem.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PtypeItem.Services;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeItem
{
    [NeedLogin]
    public class CombinedItemEdit : ParamsPagerController<CombinedItemEditPageParams>
    {
        /// <summary>
        /// Service provider that Save resolves IPtypeItemService from.
        /// </summary>
        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;
        public override void Initialize()
        {
            base.Initialize();
            // The lowercase keys are the names under which the page parameters are exposed in
            // Context.
            IHashObject combinedItem = new HashObject();
            combinedItem["itemid"] = pageParams.ItemId;
            combinedItem["itemtypeid"] = pageParams.ItemTypeId;
            combinedItem["iscombined"] = pageParams.IsCombined;
            combinedItem["type"] = pageParams.Type;
            combinedItem["referenceitemtypeid"] = pageParams.ReferenceItemTypeID;
            combinedItem["cols"] = pageParams.Cols;
            Context["CombinedItem"] = combinedItem;
        }

        [WebMethod]
        public bool Save(int itemtypeid, List<string> combineList)
        {
            // An empty group list or a zero category returns false before any parsing or service
            // call.
            if(combineList.Count == 0 || itemtypeid == 0)
            {
                return false;
            }
            var dtos = combineItemId(itemtypeid, combineList);
    
            // The using block disposes the service wrapper; the service itself is reached through
            // its Object property.
            using (var childService = Dependecies.GetService<IPtypeItemService>())
            {
                var isSave = false;
                isSave = childService.Object.InsertPtypeCombinedItem(dtos);
                // The message goes out only if the insert reported success and the all-channel
                // setting is on.
                if (UserConfigSetting.isallchannel && isSave) {
                    new SendPostMessage().QQDSendMessage(0, "goodssku", UserConfigSetting.infosend, 0, 0, 0);
                }
                return isSave;
            }
        }

        /// <summary>
        /// Parses each group string into ints (Convert.ToInt32 throws FormatException on any
        /// non-numeric piece, including an empty one from a trailing comma), then expands the
        /// groups into one DTO per combination. Example: ["1,2","5"] gives [[1,2],[5]], Iterate
        /// yields "я1я5" and "я2я5", and the DTOs get "1я5" and "2я5".
        /// </summary>
        private List<PtypeItemDto> combineItemId(int itemtypeid, List<string> combineList)
        {
            var itemIds = new List<List<int>>();

            for (int i = 0; i < combineList.Count; i++)
            {
                var ids = new List<int>();
                foreach (var id in combineList[i].Split(','))
                {
                    ids.Add(Convert.ToInt32(id));
                }
                itemIds.Add(ids);
            }

            List<string> referenceItemId = new List<string>();
            
            Iterate(itemIds, referenceItemId, 0, string.Empty);

            var dtos = new List<PtypeItemDto>();

            foreach(var item in referenceItemId)
            {
                var dto = new PtypeItemDto();
                dto.ItemTypeId = itemtypeid;
                dto.IsCombined = 1;
                dto.FullName = string.Empty;
                dto.UserCode = string.Empty;
                // Each token starts with a separator added before the first id, so the leading 'я'
                // is trimmed off.
                dto.ReferenceItemID = item.TrimStart('я');
                dtos.Add(dto);
            }

            return dtos;
        }

        /// <summary>
        /// Depth-first walk where dep indexes the current group and token carries the ids chosen so
        /// far. The earliest group varies slowest, and the result count is the product of the group
        /// sizes. Split always returns at least one element, so no group coming from combineItemId
        /// is empty.
        /// </summary>
        private void Iterate(List<List<int>> itemIds, List<string> referenceItemId, int dep, string token)
        {
            if (dep >= itemIds.Count)
            {
                return;
            }

            foreach (var id in itemIds[dep])
            {
                // At the last group the full token is recorded; earlier groups recurse with the id
                // appended.
                if (dep == itemIds.Count - 1)
                {
                    referenceItemId.Add(token + "я" + id);
                }
                else
                {
                    Iterate(itemIds, referenceItemId, dep + 1, token + "я" + id);
                }
            }
        }

    }

    [Serializable]
    public class CombinedItemEditPageParams : PageBaseParams
    {
        /// <summary>
        /// 物品ID
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// 物品类别ID
        /// </summary>
        public int ItemTypeId { get; set; }

        /// <summary>
        /// 关联物品类别ID
        /// </summary>
        public string ReferenceItemTypeID { get; set; }

        /// <summary>
        /// 列
        /// </summary>
        public string Cols { get; set; }

        /// <summary>
        /// 是否组合
        /// </summary>
        public int IsCombined { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }
    }
}
