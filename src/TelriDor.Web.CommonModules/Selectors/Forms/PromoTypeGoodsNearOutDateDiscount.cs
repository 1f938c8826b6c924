/*
 * Builds the rule data for a near-expiry discount promotion and puts it in the page context.
 * Initialize calls GetPromoRuleData unless the page is saving. GetPromoRuleData reads the rule
 * header through GetPromoIndexData, stamps the id, promotion type and bill total on it, and passes
 * it to GetPromoDetailData, which matches the bill's lines against the rule's detail rows. Each
 * query opens and disposes its own database context. A bill line earns a detail only when its
 * valid date has not passed and its days left fit within a row's day limit, and each rule row goes
 * to at most one line.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.PromoTypes;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class PromoTypeGoodsNearOutDateDiscount : ParamsPagerController<PromoTypeDetailsPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The key is set to null first, so it is present but empty whenever the query below is
            // skipped.
            Context["PromoDataSource"] = null;

            if (!pageParams.IsSave)  //如果IsSave等于true是在点及确定后再查一次库,执行主选页面
            {
                Context["PromoDataSource"]=GetPromoRuleData(pageParams);
            }
        }

        public PromoTypesDto GetPromoRuleData(PromoTypeDetailsPageParam pageParams)
        {
            int id = pageParams.ID;
            var promoDto = new PromoTypesDto();
            // GetPromoIndexData returns null when no rule row has this id, so no promotion data is
            // returned then.
            promoDto = GetPromoIndexData(id, promoDto);
            if (promoDto == null)
            {
                return null;
            }
            // These three values are written after the row conversion, so they override whatever
            // the conversion put in the same properties.
            promoDto.ID = pageParams.ID;
            promoDto.PromoType = PromoType.GoodsNearOutDateDiscount;
            promoDto.TotalMoney = pageParams.TotalMoney;
            promoDto = GetPromoDetailData(id, pageParams, promoDto);
            return promoDto;
        }

        public PromoTypesDto GetPromoIndexData(int id,PromoTypesDto promoDto)
        {
            // The id is an int formatted straight into the text, and the query reads the rule
            // header for that id, including pconfig.
            string sql = string.Format(@"  SELECT  ID ,BillCode,FullName,DoubleDiscount,pconfig
                                                                FROM dbo.Bas_PromoRule WHERE id ={0} ", id);

            DataRow dr;
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dr = ctx.ExecuteFirstRowSQL(sql); //获得表头主数据
            }
            // A missing header row yields null, which GetPromoRuleData passes on as "no promotion
            // data".
            if (dr == null)
            {
                return null;
            }
            promoDto = dr.DataRowConvertEntity<PromoTypesDto>();
            return promoDto;
        }

        public PromoTypesDto GetPromoDetailData(int id,PromoTypeDetailsPageParam pageParam, PromoTypesDto promoDto)
        {
            // Each detail row carries a discount, an extra total, a day limit and a product id.
            // ISNULL takes the product from Bas_PromoRule_Ptype when the join finds a row, else
            // from the detail row itself. Flag starts at 0 in every row and later marks rows
            // already matched. Sorting by indatesnum ascending makes the loop below try the
            // tightest day limit first.
            string sql = string.Format(@"SELECT  A.DisCount as Discount,A.OtherTotal as OtherTotal,ISNULL(B.pid,A.pid) AS Pid,A.indatesnum as InDatesNum ,0 as Flag 
                                                            FROM Bas_PromoRule_PType_Detail A
                                                            LEFT JOIN Bas_PromoRule_Ptype B 
                                                            ON A.PromoRuleID=B.PromoRuleID 
                                                            WHERE A.PromoRuleID={0} order by indatesnum asc", id);//获得订单明细
            
            DataTable dtDetail = new DataTable();
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dtDetail = ctx.QueryDataTable(sql);
            }
            // With no detail rows the header object is returned as it is, with nothing added to
            // Details.
            if (dtDetail == null || dtDetail.Rows.Count <= 0)
            {
                return promoDto;
            }
            // The bill lines come from the controller's own page params, not from the pageParam
            // argument.
            foreach (var detailItem in base.pageParams.BillValidateDetail)
            {
                if (!string.IsNullOrEmpty(detailItem.ValidDate))
                {
                    DateTime date;
                    // A date that fails to parse is left as DateTime.MinValue, which is before
                    // today, so such a line is skipped like an expired one.
                    DateTime.TryParse(detailItem.ValidDate, out date);
                    // A line expiring today passes, with 0 days left.
                    if (date >= DateTime.Now.Date)//只接收大于当前日期的效期
                    {
                        for (int i = 0; i < dtDetail.Rows.Count; i++)
                        {
                            DataRow dr = dtDetail.Rows[i];
                            // A row already given to an earlier bill line is skipped, so each row
                            // yields at most one detail.
                            if ((int)dr["Flag"] != 1)
                            {
                                // A row with a positive product id serves only the bill line with
                                // the same Pid. A row with no id, or an id of 0 or less, falls to
                                // the else branch and serves any product.
                                if (dr["Pid"] != DBNull.Value && (int)dr["Pid"] > 0)
                                {
                                    if ((int)dr["Pid"] == detailItem.Pid)
                                    {
                                        TimeSpan day = date - DateTime.Now.Date;
                                        // Example: take rows with limits of 7, 15 and 30 days, in
                                        // that order, and a line expiring 10 days from today. 10
                                        // <= 7 fails and 10 <= 15 passes, so the 15-day row is
                                        // taken. A second 10-day line would then get the 30-day
                                        // row.
                                        if (day.Days <= (int)dr["InDatesNum"])
                                        {
                                            PromoDetail promoDetail = new PromoDetail();
                                            promoDetail.Pid = detailItem.Pid;
                                            promoDetail.FullName = detailItem.FullName;
                                            promoDetail.UserCode = detailItem.UserCode;
                                            promoDetail.Discount = Convert.ToDecimal(dr["DisCount"]);
                                            promoDetail.OtherTotal = Convert.ToDecimal(dr["OtherTotal"]);
                                            promoDetail.InDatesNum = Convert.ToString(dr["InDatesNum"]);
                                            //超期天数=过期日期-生成日期
                                            promoDetail.DateNow = DateTime.Now.ToString("yyyy-MM-dd");
                                            promoDto.Details.Add(promoDetail);
                                            // Marking the row and breaking ends the search for
                                            // this bill line, so a line gets at most one detail.
                                            // The lowercase name still finds the Flag column,
                                            // because DataTable column lookup ignores case here.
                                            dr["flag"] = 1;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Because rows are tried in day-limit order, a product-free
                                    // row with a smaller limit can be taken before a
                                    // product-specific row with a larger one.
                                    if (dr["Pid"] == DBNull.Value || (int)dr["Pid"] <= 0)
                                    {
                                        // Same day check as above, but this detail carries no
                                        // product id, name or code, since the row is not tied to a
                                        // product.
                                        TimeSpan day = date - DateTime.Now.Date;
                                        if (day.Days <= (int)dr["InDatesNum"])
                                        {
                                            PromoDetail promoDetail = new PromoDetail();
                                            promoDetail.Pid = null;
                                            promoDetail.FullName = string.Empty;
                                            promoDetail.UserCode = string.Empty;
                                            promoDetail.Discount = Convert.ToDecimal(dr["DisCount"]);
                                            promoDetail.OtherTotal = Convert.ToDecimal(dr["OtherTotal"]);
                                            promoDetail.InDatesNum = Convert.ToString(dr["InDatesNum"]);
                                            //超期天数=过期日期-生成日期
                                            promoDetail.DateNow = DateTime.Now.ToString("yyyy-MM-dd");
                                            promoDto.Details.Add(promoDetail);
                                            dr["flag"] = 1;
                                            break;
                                        }
                                    }
                                    
                                }
                            }
                        }
                    }
                }
            }
            return promoDto;
        }

    }
}
