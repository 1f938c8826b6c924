/*
 * Edits or creates a simple promotional price. Initialize loads unit names for the product and
 * builds the promoinfo form data from the page parameters. For mode "a" that means today's dates
 * and id "0", and for any other mode the passed fields are copied and the dates parsed. SaveData
 * sends the fields to the Gp_DealPromotePrice procedure and returns its @ret output, whose meaning
 * the procedure decides.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Sale.SimplePromoPrice
{
    public class SimplePromoPriceEdit : ParamsPagerController<SimplePromoPriceEditPagaParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Runs before the mode branch, so a new record with no PId gets the unfiltered unit
            // list.
            this.Context["unittypes"] = GetUnitsName(pageParams.PId);

            this.Context["mode"] =  pageParams.Mode;
            var readOnly = true;
            var  promoinfo = new HashObject();
            promoinfo["mode"]=pageParams.Mode;
            // Only "a" counts as new, and every other mode value takes the edit branch.
            if (pageParams.Mode.ToString() == "a" )
            {

               
                
                // A new record starts and ends today, with promote id "0" in promoinfo but an
                // integer 0 in Context.
                promoinfo["startdate"] = UserConfigSetting.NowDate;
                promoinfo["enddate"] = UserConfigSetting.NowDate;
                promoinfo["promoteid"] = "0";
                this.Context["nid"] ="0";
                // hnew and hmod are set opposite ways in the two branches, and readonly is true
                // for new records and false for edits.
                this.Context["hnew"] = false;
                this.Context["hmod"] = true;
                this.Context["promoteid"] = 0;
                readOnly = true;
            }
            else
            {
                promoinfo["pid"] = pageParams.PId;
                promoinfo["pfullname"] = pageParams.PFullname;
                promoinfo["promoteprice"] = pageParams.PromotePrice;
                promoinfo["bid"] = pageParams.BId;
                promoinfo["bfullname"] = pageParams.BFullname;
                promoinfo["eid"] = pageParams.EId;
                promoinfo["efullname"] = pageParams.EFullname;
                promoinfo["kid"] = pageParams.KId;
                promoinfo["kfullname"] = pageParams.KFullname;
                // Convert.ToDateTime parses with the current culture and returns DateTime.MinValue
                // for a null string.
                promoinfo["startdate"] = Convert.ToDateTime( pageParams.StartDate);
                promoinfo["enddate"] = Convert.ToDateTime( pageParams.EndDate);
                promoinfo["promoteid"] = pageParams.PromoteId;
                promoinfo["mode"] = pageParams.Mode;
                this.Context["promoteid"] = pageParams.PromoteId;
                this.Context["hnew"] = true;
                this.Context["hmod"] = false;
                readOnly = false;
            }
            this.Context["promoinfo"] = promoinfo;
            this.Context["readonly"] = readOnly;
        }
        /// <summary>
        /// 获取商品单位名称
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetUnitsName(string pid)
        {
            IHashObjectList items = new HashObjectList();
            string sql = string.Empty;
            // With no pid every unit row is returned. Otherwise only units linked to that product
            // with RateType 0 are returned, base unit first because of "IsBaseUnit desc".
            if (string.IsNullOrEmpty(pid))
            {
                sql = @"select u.uid, u.fullname as unitname from Bas_PType_Unit u ";
            }
            else
            {
                sql = @"select u.uid, u.fullname as unitname from Bas_PType_Unit u 
                              inner join dbo.Bas_PType_Unit_Assist e on u.uid = e.UId
                              inner join bas_ptype p on p.pid = e.pid  where e.RateType = 0 and p.pid=@pid order by e.IsBaseUnit desc ";
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // pid goes through an anonymous object so it binds to @pid, and the query without
                // a pid simply ignores it.
                items = db.Select(sql, new { pid });
            }
            return items;
        }
        [WebMethod]
        public int SaveData(SimplePromoPriceEditPagaParams page)
        {
            // For mode "a" any client-sent PromoteId is replaced with "0" before it reaches the
            // procedure.
            if (page.Mode == "a")
                page.PromoteId = "0";

            using (var con = CreateDbContext())
            {
                var option = new SqlDbParameters();
                option.Add("@promoteid", page.PromoteId);
                option.Add("@chvbid", page.BId);
                option.Add("@chvpid", page.PId);
                option.Add("@chveid", page.EId);
                option.Add("@chvkid", page.KId);
                option.Add("@promoteprice", page.PromotePrice);
                option.Add("@startdate", page.StartDate);
                option.Add("@enddate", page.EndDate);
                option.Add("@uid",page.UId);
                // @ret is an output read back after the procedure runs, and the method returns it
                // unchanged.
                option.Add("@ret", 0, DbType.Int32, ParameterDirection.Output);
                con.ExecuteNonQueryProcedure("Gp_DealPromotePrice", option);
                return option.Get<int>("@ret");
            }
        }
    }
}
