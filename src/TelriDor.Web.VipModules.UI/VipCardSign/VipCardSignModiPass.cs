/*
 * Backs the VIP card password change page. Initialize either leaves the card fields blank when a
 * card reader is in use, since ReadVipCardInfo supplies them for a card id, or fills them from the
 * page parameters. SavePass checks the old password for non-admin users through GetStoredPassword
 * and then overwrites PassWord in Bas_VipCard. The IsShowSp flag and the check in SavePass both
 * depend on the same admin test, so the old-password field is shown exactly when it is verified.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.VipModules.UI.VipCardSign.DataSource;
using System.Data;
using JalviTec.ORM;
using TelriDor.Web;

namespace TelriDor.Web.VipModules.UI.VipCardSign
{
    /// <summary>
    /// VIP卡修改密码
    /// </summary>
    public class VipCardSignModiPass : DbPage
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["IsUseCardReaderEquipment"] = UserConfigSetting.UseCardReaderEquipment;
            if (UserConfigSetting.UseCardReaderEquipment)
            {
                Context["cardid"] = "";
                Context["kh"] = "";
                Context["cyr"] = "";
                Context["pass"] = "";
            }
            else
            {
                // Each of these keys must be present, because ToString on a missing value throws.
                Context["cardid"] = pageParams["vipcardid"].ToString();
                Context["kh"] = pageParams["vipcardcode"].ToString();
                Context["cyr"] = pageParams["bname"].ToString();
                Context["pass"] = pageParams["pword"].ToString();
            }

            // Admins get no old-password field, which matches SavePass skipping the old-password
            // check for admins.
            if (UserInfoSetting.IsAdmin)
            {
                Context["IsShowSp"] = false;
            }
            else
            {
                Context["IsShowSp"] = true;
            }
        }

        /// <summary>
        /// 读卡器读取 VIP卡密码管理
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ReadVipCardInfo(string vipcardid)
        {
            // The selected row also includes the card's PassWord column. The INNER JOIN drops
            // cards whose type row is missing, while the LEFT JOIN keeps cards that have no BType.
            string strSql = @" SELECT vipcardcode, v.vipcardtypeid,s.typename,b.fullname as bfullname,b.Name,V.name as ename,
            b.BID,V.PassWord  from dbo.Bas_VipCard v
            INNER JOIN dbo.Bas_VipCardType s on v.vipcardtypeid = s.vipcardtypeid
            LEFT JOIN dbo.Bas_BType b on v.BID = b.BID
            WHERE v.ID = @vipcardid";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@vipcardid", vipcardid);
                IHashObject item = context.SelectFirstRow(strSql, parms);
                return item;
            }
        }

        /// <summary>
        /// 保存密码
        /// </summary>
        [WebMethod]
        public void SavePass(HashObject obj)
        {
            string pass = obj["pass"].ToString().Trim();
            // An absent sp becomes "" and is trimmed before it is compared with the stored
            // password, which is also trimmed.
            string sp = obj.GetValue<string>("sp", "").Trim() ?? string.Empty;
            string np = obj["np"].ToString();
            string rp = obj["rp"].ToString();
            string cardid = obj["cardid"].ToString();

            if (!TelriDor.Web.Config.UserInfoSetting.IsAdmin)
            {
                string storedPass = GetStoredPassword(cardid);
                // A null result means no card row has that id. Otherwise the comparison is exact
                // and case-sensitive after trimming, so a stored " abc " matches an sp of "abc ".
                if (storedPass == null || storedPass != sp)
                {
                    throw new Exception("原密码不正确！");
                }
            }
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parms = new SqlDbParameters();
                    // The new password is stored exactly as sent, without trimming.
                    parms.Add("@pword", obj["np"].ToString());
                    parms.Add("@cardid", cardid);
                    context.Execute("Update Bas_VipCard Set PassWord = @pword Where ID = @cardid", parms);
                }
            }
            catch (Exception)
            {
                // Any database failure is replaced by a generic message, and the original
                // exception is discarded.
                throw new Exception("密码修改失败！");
            }
        }

        /// <summary>
        /// 读取卡的当前密码
        /// </summary>
        private static string GetStoredPassword(string cardid)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@cardid", cardid);
                IHashObject item = context.SelectFirstRow("SELECT PassWord FROM Bas_VipCard WHERE ID = @cardid", parms);
                // Returning null for a missing card lets SavePass tell "no card" apart from an
                // empty password.
                if (item == null)
                {
                    return null;
                }
                // A NULL PassWord becomes "", so a card with no password accepts an empty sp.
                return (item.GetValue<string>("password") ?? string.Empty).Trim();
            }
        }
    }
}
