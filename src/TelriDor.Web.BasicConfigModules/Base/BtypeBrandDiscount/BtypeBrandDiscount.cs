/*
 * Handles the page that sets per-brand discounts for btypes. Initialize puts the page's permission
 * flags and a BtypeBrandDiscountDataSource built from pageParams into the view context. The web
 * methods read string values from the posted HashObject and pass them to stored procedures that
 * delete, copy and save brand discounts. CheckBaseInfo uses two private count queries to confirm
 * that a btype and a brand exist before anything else relies on them. Each call opens and disposes
 * its own database context, so no state is shared between methods.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using AutoMapper;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Btype.DataSources;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Common;
using Newtonsoft.Json;
using System.Web;
using TelriDor;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;

namespace TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount
{
    [NeedLogin]
    public class BtypeBrandDiscount : ParamsPagerController<BtypeBrandDiscountDto>
    {
        /// <summary>
        /// The "add" and "modify" context entries both come from
        /// LIMIT_BRANDDISCOUNTSET_BASE_MODIFY, so one permission controls both actions.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.Context["isExport"] = LimitSetting.LIMIT_BRANDDISCOUNTSET_BASE_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_BRANDDISCOUNTSET_BASE_PRINT;
            this.Context["delete"] = LimitSetting.LIMIT_BRANDDISCOUNTSET_BASE_DELETE;
            this.Context["add"] = LimitSetting.LIMIT_BRANDDISCOUNTSET_BASE_MODIFY;
            this.Context["modify"] = LimitSetting.LIMIT_BRANDDISCOUNTSET_BASE_MODIFY;
            this.Context["list"] = new BtypeBrandDiscountDataSource(this.pageParams);
            this.Context["Import"] = LimitSetting.LIMIT_BRANDDISCOUNTSET_BASE_IMPORT;
        }

        /// <summary>
        /// Passes brandtypeds, bid and issinger through as strings to GP_BtypeBrandMultiDel. It
        /// returns whatever value ctx.Execute reports for that procedure.
        /// </summary>
        [WebMethod]
        public int DelData(HashObject obj)
        {
            int result = 0;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@Brandtypeds", obj["brandtypeds"].ToString());
                param.Add("@bid", obj["bid"].ToString());
                param.Add("@IsSinger", obj["issinger"].ToString());
                result = ctx.Execute("GP_BtypeBrandMultiDel", param, null, null, CommandType.StoredProcedure);
            }
            return result;
        }

        /// <summary>
        /// Copies the selected brand discounts from bid to every btype in bids, recording the
        /// session EID as the operator. It returns true whenever the procedure completes, so a
        /// failure reaches the caller only as an exception.
        /// </summary>
        [WebMethod]
        public bool BrandDiscountCope(HashObject obj)
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters copyparam = new SqlDbParameters();
                copyparam.Add("@Brandtypeids", obj["brandtypeids"].ToString());
                copyparam.Add("@bid", obj["bid"].ToString());
                copyparam.Add("@Bids", obj["bids"].ToString());
                copyparam.Add("@OperatorID", SessionManager.EID);
                ctx.Execute("GP_BrandDiscontMultiCopy", copyparam, null, null, CommandType.StoredProcedure);
            }
            return true;
        }

        /// <summary>
        /// 传入的参数BID为往来单位ID，BrandID是品牌编号
        /// </summary>
        /// <param name="BID"></param>
        /// <param name="BrandID"></param>
        /// <returns></returns>
        [WebMethod]
        public int CheckBaseInfo(string BID, string BrandID)
        {
            int result = 0;
            // The btype is checked first, so when both the btype and the brand are missing the
            // result is -1, not -2. It returns 0 only when both counts are non-zero.
            if (CheckBtype(BID) == 0)
                return -1;
            if (CheckBrand(BrandID) == 0)
                return -2;
            return result;
        }

        [WebMethod]
        public string SaveBrandDiscont(HashObject obj)
        {
            int result = 0;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@Bid", obj["bid"].ToString());
                param.Add("@Brandtypeds", obj["brandtypeds"].ToString());
                param.Add("@Discounts", obj["discount"].ToString());
                param.Add("@OperatorID", SessionManager.EID);
                param.Add("@IsSinger", obj["issinger"].ToString());
                // @IntR and @error are output parameters filled by GP_BtypeBrandMultiSet and read
                // back after Execute. The initial 0 and "" only set their types.
                param.Add("@IntR", result, DbType.Int32, ParameterDirection.Output);
                param.Add("@error", "", DbType.String, ParameterDirection.Output);
                string sql = "GP_BtypeBrandMultiSet";
                ctx.Execute(sql, param, null, null, CommandType.StoredProcedure);
                result = param.Get<int>("@IntR");
                var message = param.Get<string>("@error");
                // A negative @IntR with no message returns the generic "保存失败" text, and in every
                // other case @error is returned as is. For example, IntR = -1 with error "" gives
                // "保存失败", while IntR = 0 with error "" gives "", which the caller receives as an
                // empty string.
                if (result < 0 && string.IsNullOrEmpty(message))
                    return "保存失败";
                else
                    return message;
            }

        }

        /// <summary>
        /// Returns how many bas_btype rows have this bid, and CheckBaseInfo treats only 0 as
        /// missing. CheckBrand below does the same for Bas_Brand.
        /// </summary>
        private int CheckBtype(string BID)
        {
            int result = 0;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = "select count(*) from bas_btype where bid=@bid";
                var par = new SqlDbParameters();
                par.Add("@bid", BID);
                result = ctx.ExecuteScalar<int>(sql, par);
            }
            return result;
        }

        private int CheckBrand(string BrandID)
        {
            int result = 0;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = "select count(*) from Bas_Brand where BrandID=@BrandID";
                var par = new SqlDbParameters();
                par.Add("@BrandID", BrandID);
                result = ctx.ExecuteScalar<int>(sql, par);
            }
            return result;
        }
    }
}
