/*
 * Backs a VIP card entry dialog and its AJAX calls. Initialize copies the bill date and
 * card-reader settings into the page context and loads the MinCanUseCent config value. Each web
 * method opens its own database context. The methods look up a card through the
 * Web_VipCardQueryOne procedure, check a card password, read a card's basic fields by ID, or
 * return the holder's name for a card code.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Caches;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class VipCardInputSelector : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["billDate"] = pageParams["billdate"];
            this.Context["IsUseCardReaderEquipment"] = UserConfigSetting.UseCardReaderEquipment;
            // VipCardDoNotInput only takes effect with a card reader; without one it is forced to
            // false.
            if (UserConfigSetting.UseCardReaderEquipment)
            {
                Context["VipCardDoNotInput"] = UserConfigSetting.VipCardDoNotInput;
            }
            else
            {
                Context["VipCardDoNotInput"] = false;
            }
            var userConfigSelf = GetUserConfigMinCanUseCent();
            this.Context["mincanusercent"] = userConfigSelf.GetValue<int>("mincanusercent", 0);
            this.Context["bvisible"] = UserConfigSetting.VipCardBlurSearch;// 支持会员模糊搜索
        }

        private IHashObject GetUserConfigMinCanUseCent()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = "SELECT value as mincanusercent FROM Sys_Userconfig WHERE configname='MinCanUseCent'";
                var res = dbContext.SelectFirstRow(sql, null, null, null, CommandType.Text, true);
                // A missing config row becomes an empty HashObject, so GetValue in Initialize
                // falls back to 0.
                if (res == null)
                {
                    res = new HashObject();
                }
                return res;
            }
        }

        [WebMethod]
        public IHashObject GetVipCardInfo(string vipcardno, string endDate, int sid, string iscz)
        {
            var args = new SqlDbParameters();
            args.Add("@vipcardcode", vipcardno);
            args.Add("@iscz", iscz);
            args.Add("@enddate", endDate);
            args.Add("@sid", sid);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var res = dbContext.SelectFirstRow("Web_VipCardQueryOne", args, null, null, CommandType.StoredProcedure, true);
                // When the procedure returns no row, the client receives an empty object rather
                // than null.
                if (res == null)
                {
                    res = new HashObject();
                }
                return res;
            }
        }

        [WebMethod]
        public bool CheckVipCardPassWord(int vipID, string passWord)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var row = dbContext.Query("SELECT COUNT(1) AS count FROM dbo.Bas_VipCard WHERE ID=@VipID AND PassWord=@PassWord", new { VipID = vipID, PassWord = passWord }).FirstOrDefault();
                if (row == null)
                {
                    return false;
                }
                // COUNT yields one row; any count of 1 or more converts to true and 0 to false.
                return Convert.ToBoolean(row.count);
            }
        }

        [WebMethod]
        public IHashObject ReadVipCardInfo(string vipcardid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = "select id, VipCardCode,name,isvaluecard from Bas_VipCard WHERE ID=@vipcardid ";
                // Unlike GetVipCardInfo, the result is returned as is, without an empty-object
                // substitution.
                return dbContext.SelectFirstRow(sql, new { vipcardid = vipcardid }, null, null, CommandType.Text, true);
            }
        }

        /// <summary>
        /// 根据会员卡号获取姓名
        /// </summary>
        ///<param name="vipno">会员号</param>
        ///<returns>返回值</returns>
        [WebMethod]
        public string GetVipName(string vipno)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var args = new SqlDbParameters();
                args.Add("@vipno", vipno);
                // Matches on VipCardCode, not ID, and returns the first Name ExecuteScalar reads.
                return dbContext.ExecuteScalar<string>("select b.Name from Bas_VipCard b where b.VipCardCode=@vipno", args);
            }
        }
    }
}
