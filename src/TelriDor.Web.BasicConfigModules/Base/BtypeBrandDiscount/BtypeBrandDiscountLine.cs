/*
 * Drives the list page of a shop's per-brand discounts. Initialize puts permission flags, the shop
 * id and a data source built from the page parameters into the view context. The web methods check
 * that a shop and a brand exist, save discounts for one or more brands, copy brand discounts using
 * the bid and bids values, and delete discounts. Each method runs one stored procedure or query on
 * its own connection from the IoC-resolved context factory.
 */
using System;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Btype;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using JalviTec.ORM;
using System.Data;
using DbType = System.Data.DbType;
using Newtonsoft.Json;
using TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Btype.DataSources;

namespace TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount
{
    /// <summary>
    /// 网店业务品牌默认折扣率设置/列表
    /// </summary>
    public class BtypeBrandDiscountLine : ParamsPagerController<BtypeBrandDiscountDto>
{
        public override void Initialize()
        {
            base.Initialize();
            Context["isExport"] = LimitSetting.LIMIT_BRANDDISCOUNTSET_BASE_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_BRANDDISCOUNTSET_BASE_PRINT;
            Context["delete"] = LimitSetting.LIMIT_BRANDDISCOUNTSET_BASE_DELETE;
            // Add is granted by the same modify permission as modify.
            Context["add"] = LimitSetting.LIMIT_BRANDDISCOUNTSET_BASE_MODIFY;
            Context["modify"] = LimitSetting.LIMIT_BRANDDISCOUNTSET_BASE_MODIFY;
            Context["Import"] = LimitSetting.LIMIT_BRANDDISCOUNTSET_BASE_IMPORT;
            Context["bid"] = pageParams.BID;
           //datasource
            Context["list"] = new BtypeBrandDiscountLineDataSource(pageParams); 
        }
        /// <summary>
        /// 检查该档案编号是否存在
        /// </summary>
        [WebMethod]
        public int CheckBaseInfo(string BID, string BrandID)
        {
            int IsExist = 0;

            // The shop is checked first, so when both are missing the result is -1, never -2, and
            // 0 means both exist. Only a count of 0 fails, so duplicate rows still count as
            // existing.
            if (CheckBtype(BID) == 0)
            {
                return -1;
            }

            if (CheckBrand(BrandID) == 0)
            {
                return -2;
            }


            return IsExist;
        }

        /// <summary>
        /// 检查网店档案是否存在
        /// </summary>
        private int CheckBtype(string BID)
        {
            int Count = 0;
            using (var conn = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Returns the number of matching shop rows; CheckBaseInfo only tests it against 0,
                // and CheckBrand follows the same pattern against the brand table.
                string strSql = @"select count(*) from bas_btype where bid=@bid";
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@bid", BID);
                Count = conn.ExecuteScalar<int>(strSql, sqlParams, null, null);
            }

            return Count;
        }

        /// <summary>
        /// 检查该品牌是否存在
        /// </summary>
        private int CheckBrand(string BrandID)
        {
            int Count = 0;

            using (var conn = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"select count(*) from Bas_Brand where BrandID=@BrandID";
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@BrandID", BrandID);
                Count = conn.ExecuteScalar<int>(strSql, sqlParams, null, null);
            }

            return Count;
        }

        
        /// <summary>
        /// 保存该品牌折扣率
        /// </summary>
        [WebMethod]
        public string SaveBrandDiscont(HashObject obj)
        {
            using (var conn = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int r = 0;
                SqlDbParameters sqlParams = new SqlDbParameters();
                // The client must send bid, brandtypeds, discount and issinger. Discount is passed
                // through as the raw object, while the others are converted to text.
                sqlParams.Add("@Bid", obj["bid"].ToString());
                sqlParams.Add("@Brandtypeds", obj["brandtypeds"].ToString());
                sqlParams.Add("@Discounts", obj["discount"]);
                sqlParams.Add("@OperatorID", SessionManager.EID);
                sqlParams.Add("@IsSinger", obj["issinger"].ToString());
                // @IntR and @error are outputs and are read back only after Execute.
                sqlParams.Add("@IntR", r, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@error", "", DbType.String, ParameterDirection.Output);
                conn.Execute("GP_BtypeBrandMultiSet", sqlParams, null, null, CommandType.StoredProcedure);
                r = sqlParams.Get<int>("@IntR");
                string strErr = sqlParams.Get<string>("@error");
                // When @IntR is at or below 0 and there is no error text, the fixed failure
                // message is returned; otherwise the error text itself is returned. For example,
                // @IntR 3 with empty error returns an empty string, and @IntR 0 with error 'x'
                // returns 'x'.
                if (r <= 0 && string.IsNullOrEmpty(strErr))
                {
                    return "保存失败";
                }
                else
                {
                    return strErr;
                }
            }

        }

        /// <summary>
        /// 品牌复制
        /// </summary>
        [WebMethod]
        public bool BrandDiscountCope(HashObject obj)
        {
            using (var conn = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sqlParams = new SqlDbParameters();
                // Copy reads brandtypeids, bid and bids from the object and records the current
                // operator.
                sqlParams.Add("@Brandtypeids", obj["brandtypeids"].ToString());
                sqlParams.Add("@bid", obj["bid"].ToString());
                sqlParams.Add("@Bids", obj["bids"].ToString());
                sqlParams.Add("@OperatorID", SessionManager.EID);
            conn.Execute("GP_BrandDiscontMultiCopy", sqlParams, null, null, CommandType.StoredProcedure);

            }
            // Always true once Execute returns; a procedure failure surfaces as an exception
            // instead.
            return true;
        }


        /// <summary>
        /// 删除品牌折扣
        /// </summary>
        [WebMethod]
        public int DelData(HashObject obj)
        {
            int r = 0;
            using (var conn = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                
                SqlDbParameters sqlParams = new SqlDbParameters();
                // Uses the same brandtypeds and issinger keys as SaveBrandDiscont, so a page can
                // send the same selection for saving and for deleting.
                sqlParams.Add("@Brandtypeds", obj["brandtypeds"].ToString());
                sqlParams.Add("@bid", obj["bid"].ToString());
                sqlParams.Add("@IsSinger", obj["issinger"].ToString());
                // Returns Execute's result unchanged, with no conversion or check.
                r = conn.Execute("GP_BtypeBrandMultiDel", sqlParams, null, null, CommandType.StoredProcedure);
            }
            return r;
        }

    }
}
