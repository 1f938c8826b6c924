/*
 * Produces the rule data for a near-expiry special price promotion and stores it in the page
 * context when the page is not saving. GetPromoRuleData loads the header with GetPromoIndexData,
 * then sets the id, promotion type and bill total. It then lets GetPromoDetailData attach one
 * detail per bill line whose expiry is today or later and whose days remaining fall within a
 * detail row's day limit. Detail rows are claimed in ascending day-limit order and never reused.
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
    public class PromoTypeGoodsNearOutDateSpecialPrice : ParamsPagerController<PromoTypeDetailsPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Cleared up front so the key exists with a null value when IsSave skips the lookup.
            Context["PromoDataSource"] = null;

            if (!pageParams.IsSave)  //如果IsSave等于true是在点及确定后再查一次库,执行主选页面
            {
                Context["PromoDataSource"] = GetPromoRuleData(pageParams);
            }
        }

        public PromoTypesDto GetPromoRuleData(PromoTypeDetailsPageParam pageParams)
        {
            int id = pageParams.ID;
            var promoDto = new PromoTypesDto();
            // Returns null when no rule row has this id, so no promotion data is returned then.
            promoDto = GetPromoIndexData(id, promoDto);
            if (promoDto == null)
            {
                return null;
            }
            // Set after conversion, so these values win over any mapped from the header row.
            promoDto.ID = pageParams.ID;
            promoDto.PromoType = PromoType.GoodsNearOutDateSpecialPrice;
            promoDto.TotalMoney = pageParams.TotalMoney;
            promoDto = GetPromoDetailData(id, pageParams, promoDto);
            return promoDto;
        }

        public PromoTypesDto GetPromoIndexData(int id, PromoTypesDto promoDto)
        {
            // The integer id is placed directly in the query, which reads the rule header without
            // the pconfig column.
            string sql = string.Format(@"  SELECT  ID ,BillCode,FullName,DoubleDiscount
                                                                FROM dbo.Bas_PromoRule WHERE id ={0} ", id);

            DataRow dr;
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dr = ctx.ExecuteFirstRowSQL(sql); //获得表头主数据
            }
            if (dr == null)
            {
                return null;
            }
            promoDto = dr.DataRowConvertEntity<PromoTypesDto>();
            return promoDto;
        }

        public PromoTypesDto GetPromoDetailData(int id, PromoTypeDetailsPageParam pageParam, PromoTypesDto promoDto)
        {
            // ISNULL prefers the product id from the joined Bas_PromoRule_Ptype row over the
            // detail row's own. The constant 0 in Flag gives each row an unused marker. The
            // ascending indatesnum order decides which row a line matches first.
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
            // No detail rows means the header is returned with no details attached.
            if (dtDetail == null || dtDetail.Rows.Count <= 0)
            {
                return promoDto;
            }

            // Lines are read from base.pageParams rather than the pageParam parameter.
            foreach (var detailItem in base.pageParams.BillValidateDetail)
            {
                if (!string.IsNullOrEmpty(detailItem.ValidDate))
                {
                    DateTime date;
                    // On a parse failure date stays at DateTime.MinValue and fails the check
                    // below, so the line is ignored.
                    DateTime.TryParse(detailItem.ValidDate, out date);
                    // Today is included: such a line has 0 days remaining.
                    if (date >= DateTime.Now.Date)//只接收大于当前日期的效期
                    {
                        for (int i = 0; i < dtDetail.Rows.Count; i++)
                        {
                            DataRow dr = dtDetail.Rows[i];
                            // Rows already flagged belong to an earlier line and are passed over.
                            if ((int)dr["Flag"] != 1)
                            {
                                // Positive Pid rows must match the line's product. Rows with a
                                // null or non-positive Pid fit any product and are handled in the
                                // else branch.
                                if (dr["Pid"] != DBNull.Value && (int)dr["Pid"] > 0)
                                {
                                    if ((int)dr["Pid"] == detailItem.Pid)
                                    {
                                        TimeSpan day = date - DateTime.Now.Date;
                                        // Example: a line with 20 days left checked against rows
                                        // of 10 and 30 days fails 20 <= 10 and passes 20 <= 30, so
                                        // the 30-day row is used. A row with the right product but
                                        // too small a limit just moves the search on.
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
                                            // Flagging and breaking give this line one detail and
                                            // keep the row from serving another line. The column
                                            // lookup by name ignores case.
                                            dr["flag"] = 1;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (dr["Pid"] == DBNull.Value || (int)dr["Pid"] <= 0)
                                    {
                                        // Product-free rows use the same remaining-days test but
                                        // leave Pid null and name and code empty.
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
