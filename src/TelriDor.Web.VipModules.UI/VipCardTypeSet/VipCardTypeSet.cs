/*
 * Card type list page. Initialize publishes the pager data source and three permission flags.
 * CheckVipLxRecord counts the non-deleted cards that use a type, and DelLxSet hands deletion to
 * VipCardTypeSetAppService.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.VipModules.Application.VipCardTypeSet;
using TelriDor.Web.VipModules.Application.VipCardTypeSet.Dtos;
using TelriDor.Web.VipModules.UI.VipCardTypeSet.DataSources;
using JalviTec.ORM;

namespace TelriDor.Web.VipModules.UI.VipCardTypeSet
{
    public class VipCardTypeSet : DbPage
    {
        /// <summary>
        /// Shared IoC container, used to resolve the application service on each call.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;
        public override void Initialize()
        {
            base.Initialize();
            Context["VipCardLxSetDataSource"] = new VipCardTypeSetPagerDataSource();
            Context["showbtn"] = LimitSetting.LIMIT_VIP_CARD_CATEGORY_MODIFY;
            Context["isExport"] = LimitSetting.LIMIT_VIPCARD_TYPE_MANAGE_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_VIPCARD_TYPE_MANAGE_PRINT;
        }

        
        [WebMethod]
        public int CheckVipLxRecord(string nid)
        {
            var count = 0;
            using(var cnn=IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameter = new SqlDbParameters();
                // nid is bound as a parameter, so it reaches the SQL as a value rather than as
                // query text.
                parameter.Add("@nid", nid);
                try
                {
                    // 取 SELECT COUNT 数出的卡数
                    count = cnn.ExecuteScalar<int>("SELECT count(VipCardTypeID) FROM bas_vipcard WHERE VipCardTypeID = @nid and deleted<>'1'", parameter, commandType: CommandType.Text);
                }
                catch (System.Exception e)
                {
                    // Rethrown as a plain Exception carrying only the message, so the caller loses
                    // the original exception type and stack trace.
                    throw new System.Exception(e.Message);
                }
                return count;
            }
        }
        /// <summary>
        /// 删除会员类型
        /// </summary>
        /// <param name="nid"></param>
        /// <returns></returns>
        [WebMethod]
        public int DelLxSet(string nid)
        {
            // Deletion is done entirely by the service; this method does not call CheckVipLxRecord
            // itself.
            var vipCardTypeSetAppService = Manger.Resolve<VipCardTypeSetAppService>();
            return vipCardTypeSetAppService.DelLxSet(nid);
        }

        

    }
}
