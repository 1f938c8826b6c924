/*
 * A login-only page controller for adding or editing one item under an item type. Initialize
 * copies the page parameters into a BasicItem hash object and uses the type's full name as the
 * title. GetMaxUsercode reads the top UserCode for a type. Save chooses between the insert and
 * update service calls from the type flag. It returns the id string that the service gives back
 * and can also send a push message.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypeItem.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PtypeItem.Services;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeItem
{
    /// <summary>
    /// BasicItemEdit
    /// </summary>
    [NeedLogin]
    public class BasicItemEdit : ParamsPagerController<BasicItemEditPageParams>
    {
        /// <summary>
        /// Save gets IPtypeItemService from this provider; GetMaxUsercode resolves its own database
        /// context instead.
        /// </summary>
        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;

        public override void Initialize()
        {
            base.Initialize();
            Context["title"] = pageParams.ItemTypeFullname;
            var obj = new HashObject();
            obj["itemid"] = pageParams.ItemId;
            obj["itemtypeid"] = pageParams.ItemTypeId;
            obj["iscombined"] = pageParams.IsCombined;
            obj["type"] = pageParams.Type;
            obj["usercode"] = pageParams.UserCode;
            obj["fullname"] = pageParams.FullName;
            // The page's client side reads these lowercase keys, so renaming a key here breaks any
            // reader that uses the old name.
            Context["BasicItem"] = obj;
        }

        [WebMethod]
        public string GetMaxUsercode(int itemtypeId)
        {
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@itemtypeid", itemtypeId);
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The query sorts UserCode descending and takes one row, so the result is the
                // largest code by the column's own ordering among items of this type.
                return dbContext.ExecuteScalar<string>(@"select top 1 UserCode from Bas_PType_Item where ItemTypeID=@itemtypeid order by UserCode desc ", sqlParams);
            }
        }

        [WebMethod]
        public string Save(int type, PtypeItemDto dto)
        {
            using (var iservice = Dependecies.GetService<IPtypeItemService>())
            {
                // pqid stays empty only if a service call returns empty, and it is returned to the
                // caller exactly as the service gives it.
                string pqid = "";
                //新增分类 插入表
                if (type == 1 || type == 2)
                {
                    pqid = iservice.Object.InsertPtypeItem(dto);
                }
                else
                {
                    //修改分类 更新表
                    pqid = iservice.Object.UpdatePtypeItem(dto);
                }
                // The push runs only when the all-channel setting is on and the service returned
                // an empty or null id; a non-empty id skips it.
                if (UserConfigSetting.isallchannel && string.IsNullOrEmpty(pqid))
                {
                    TelriDor.PushMessageSDK.SendPostMessage SPM = new TelriDor.PushMessageSDK.SendPostMessage();
                    SPM.QQDSendMessage(0, "goodssku", "", 0,0,0);
                }
                return pqid;
            }
        }
    }

    /// <summary>
    /// BasicItemEditPageParams
    /// </summary>
    [Serializable]
    public class BasicItemEditPageParams : PageBaseParams
    {
        public int ItemId { get; set; }
        public int ItemTypeId { get; set; }
        public string ItemTypeFullname { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// 判断是不是组合品0：选购 1：组合品
        /// </summary>
        public int IsCombined { get; set; }
        /// <summary>
        /// type=0 修改  1新增
        /// </summary>
        public int Type { get; set; }
    }
}
