/*
 * Page controller for editing the contact list of one business partner, identified by DealbID in
 * the page parameters. Initialize loads the current contacts into Context for the page. Save
 * replaces the whole list in one transaction by deleting every Bas_BType_LinkMan row for the
 * partner and inserting the submitted rows, then refreshes the cached partner data so other pages
 * see the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Core.Pages;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config.BaseInfoCache;
using TelriDor.Web.Config.BaseInfoCache.Btype;

namespace TelriDor.Web.CoreModules.UI.Tools.Print
{
    public class ReceiverAddOrEdit : ParamsPagerController<ReceiverPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            
            // GetLinkList returns an empty table for a non-positive id, so a page without a
            // partner gets an empty list.
            Context["linkmanlist"] = GetLinkList(pageParams.DealbID);
        }
        [WebMethod]
        public int Save(List<ReceiverInput> data, int dealBID)
        {

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                db.BeginTransaction();

                var p = new SqlDbParameters();
                p.Add("@BID", dealBID);
                        

                // The delete and the inserts share one transaction, and Commit is reached only
                // when both succeed.
                db.Execute(@"delete from Bas_BType_LinkMan where BID=@BID", p, db.Transaction);
                var sql = "";
                var p1 = new SqlDbParameters();

                // Each row gets its own parameter names suffixed with its index, so the third
                // entry uses @LinkMan2 and @showorder2; this lets all inserts run as one batch
                // with one parameter set.
                for (int i = 0; i < data.Count; i++)
                {
                    p1.Add("@DealbID" + i, dealBID);
                    p1.Add("@LinkMan" + i, data[i].LinkMan.AsEmptyIfNull());
                    p1.Add("@LinkSex" + i, data[i].LinkSex);
                    p1.Add("@LinkBirthDay" + i, data[i].LinkBirthDay);
                    p1.Add("@LinkJob" + i, data[i].LinkJob.AsEmptyIfNull());
                    p1.Add("@LinkCall" + i, data[i].LinkCall.AsEmptyIfNull());
                    p1.Add("@LinkTel" + i, data[i].LinkTel.AsEmptyIfNull());
                    p1.Add("@LinkMobile" + i, data[i].LinkMobile.AsEmptyIfNull());
                    p1.Add("@LinkPost" + i, data[i].LinkPost.AsEmptyIfNull());
                    p1.Add("@LinkAddress" + i, data[i].LinkAddress.AsEmptyIfNull());
                    p1.Add("@LinkEmail" + i, data[i].LinkEmail.AsEmptyIfNull());
                    p1.Add("@LinkComment" + i, data[i].LinkComment.AsEmptyIfNull());
                    p1.Add("@ProvinceName" + i, data[i].ProvinceName.AsEmptyIfNull());
                    p1.Add("@CityName" + i, data[i].CityName.AsEmptyIfNull());
                    p1.Add("@ExpAreaName" + i, data[i].ExpAreaName.AsEmptyIfNull());
                    // showorder records the row's position in the submitted list, starting at 0.
                    p1.Add("@showorder" + i, i);
                  sql += $@"INSERT INTO Bas_BType_LinkMan(
                                 bID, LinkMan,LinkSex,LinkBirthDay,LinkJob
                                ,LinkCall,LinkTel,LinkMobile,LinkPost,LinkAddress
                                ,LinkEmail,LinkComment,ProvinceName,CityName,ExpAreaName,showorder)
                        VALUES(
                                 @DealbID{i}, @LinkMan{i}, @LinkSex{i}, @LinkBirthDay{i}, @LinkJob{i}
                                , @LinkCall{i}, @LinkTel{i}, @LinkMobile{i}, @LinkPost{i}, @LinkAddress{i}
                                , @LinkEmail{i},@LinkComment{i}, @ProvinceName{i}, @CityName{i}, @ExpAreaName{i}, @showorder{i}); ";
                }

                // The returned count is whatever db.Execute reports for the whole batch.
                var count = sql.Length > 0 ? db.Execute(sql, p1, db.Transaction) : 0;

                db.Commit();
                // The caches are refreshed after Commit, so they are rebuilt from the committed
                // rows.
                BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", dealBID.ToString());
                BtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
                return count;
            }
        }

        /// <summary>
        /// Reads a partner's contacts ordered by id; a non-positive id returns an empty DataTable
        /// with no columns and runs no query.
        /// </summary>
        public DataTable GetLinkList(int dealBID)
        {
            if (dealBID <= 0)
            {
                return new DataTable();
            }

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var p = new SqlDbParameters();
                p.Add("@BID", dealBID);

                var sql = @"select id,LinkMan,LinkSex,LinkBirthDay,LinkJob,
                                LinkCall,LinkTel,LinkMobile,LinkPost,LinkAddress,LinkEmail
                                ,LinkComment,ProvinceName,CityName,ExpAreaName,showorder 
                                from Bas_BType_LinkMan where BID = @BID";

                sql += " ORDER BY id";

                return db.QueryDataTable(sql, p);
            }
        }

    }

    [Serializable]
    public class ReceiverPageParams : TelriDor.Web.Core.Pages.PageBaseParams
    {
        /// <summary>
        /// Partner whose contacts are edited; Initialize passes it to GetLinkList.
        /// </summary>
        public int DealbID { get; set; }

        /// <summary>
        /// 联系人数的上限
        /// </summary>
        public int Count { get; set; }
    }
}
