/*
 * Backs the page for changing a VIP card's type (upgrade). Initialize puts the page parameters
 * into Context as "bill", or an empty string when a card reader is used, together with a choice
 * string of all card types. VipCardReaderRead and ReadVipCardInfo both look up one card by id.
 * VipCardReaderRead aliases its columns to the keys that ChangeVipCardType reads, while
 * ReadVipCardInfo returns raw column names. ChangeVipCardType passes the card, its old and new
 * types, a comment and the session operator to Gp_ChangeVipCardType.
 */
using System;
using System.Linq;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.VipModules.UI.VipCardSign.DataSource;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.VipModules.UI.VipCardSign
{
    /// <summary>
    /// VIP卡换卡类型（升级处理）
    /// </summary>
    public class VipCardTypeModify : ParamsPagerController<VipCardSignPageParams>
    {
        /// <summary>
        /// 初始调用函数
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (UserConfigSetting.UseCardReaderEquipment)
            {
                Context["bill"] = "";
            }
            else
            {
                // The whole parameter object is exposed, not separate fields.
                Context["bill"] = pageParams;
            }
            Context["CardType"] = GetVipCardTypList();
            Context["IsUseCardReaderEquipment"] = UserConfigSetting.UseCardReaderEquipment;
        }

        /// <summary>
        /// 读卡器读取 1.VIP卡换卡类型（升级处理）
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObject VipCardReaderRead(string vipcardid)
        {
            // The aliases vipcardid, vipcardcode and vipcardtypeid match the keys
            // ChangeVipCardType reads from its data argument. The INNER JOIN drops cards whose
            // type row is missing, and the LEFT JOIN keeps cards with no BType, leaving bfullname,
            // Name and btypeid null.
            string strSql = @"SELECT v.ID as 'vipcardid',v.vipcardcode,v.vipcardtypeid,s.typename as typename,b.fullname as bfullname,b.Name,
                    b.BID as 'btypeid' from dbo.Bas_VipCard v
                    INNER JOIN dbo.Bas_VipCardType s on v.vipcardtypeid=s.vipcardtypeid
                    LEFT JOIN dbo.Bas_BType b on v.BID=b.BID
                    WHERE v.id=@vipcardid";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@vipcardid", vipcardid);
                IHashObject item = context.SelectFirstRow(strSql, parms);
                return item;
            }
        }

        /// <summary>
        /// 获取vip卡类型列表
        /// </summary>
        /// <returns></returns>
        public string GetVipCardTypList()
        {
            string listString = string.Empty;
            string strSql = "SELECT vipcardtypeid,TypeName FROM Bas_VipCardType";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObjectList list = context.Select(strSql, null);
                for (int i = 0; i < list.Count; i++)
                {
                    // Only the first pair is written without a leading comma. For example, types
                    // (1,"Gold") and (2,"A=B") give "1=Gold,2=A＝B". An empty type table gives "".
                    if (i == 0)
                    {
                        // A full-width "＝" replaces "=" inside names so that each pair has only
                        // one "=" separator.
                        listString = string.Format("{0}={1}", list[i].GetValue<int>("vipcardtypeid"),
                            list[i].GetValue<string>("typename").Replace("=", "＝"));
                    }
                    else
                    {
                        listString = string.Format("{0},{1}={2}", listString, list[i].GetValue<int>("vipcardtypeid"),
                            list[i].GetValue<string>("typename").Replace("=", "＝"));
                    }
                }
                return listString;
            }
        }

        /// <summary>
        /// 读卡器读取换卡类型
        /// </summary>
        /// <returns></returns>
        [WebMethod,NeedSyncProxy]
        public IHashObject ReadVipCardInfo(string vipcardid)
        {
            // Runs the same lookup as VipCardReaderRead, but the columns keep their raw names: BID
            // is not renamed and the card ID is not selected.
            string strSql = @"SELECT vipcardcode,v.vipcardtypeid,s.typename,b.fullname as bfullname,b.Name,
                            b.BID from dbo.Bas_VipCard v
                            INNER JOIN dbo.Bas_VipCardType s on v.vipcardtypeid=s.vipcardtypeid
                            LEFT JOIN dbo.Bas_BType b on v.BID=b.BID
                            WHERE v.ID=@vipcardid
                            ";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@vipcardid", vipcardid);
                IHashObject item = context.SelectFirstRow(strSql, parms);
                return item;
            }
        }

        /// <summary>
        /// 换卡类型
        /// </summary>
        /// <param name="data"></param>
        [WebMethod]
        public void ChangeVipCardType(IHashObject data)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@operatorid", SessionManager.EID);
                parms.Add("@vipcardcode", data["vipcardcode"]);
                parms.Add("@vipcardid", data["vipcardid"]);
                // The old type comes from the client's vipcardtypeid key, so the caller must send
                // the card's current type under that name.
                parms.Add("@oldvipcardtype", data["vipcardtypeid"]);
                parms.Add("@newvipcardtype", data["newvipcardtype"]);
                parms.Add("@comment", data["comment"]);
                // No result is checked, and any exception from the procedure reaches the caller
                // unchanged.
                context.ExecuteNonQueryProcedure("Gp_ChangeVipCardType", parms);
            }
        }
    }
}
