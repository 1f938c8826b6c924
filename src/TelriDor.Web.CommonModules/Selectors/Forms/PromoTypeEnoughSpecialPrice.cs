/*
 * Builds the data source for a PromoType.EnoughSpecialPrice rule page, stored by Initialize in
 * Context["PromoDataSource"] unless the request is a save. The header, which also carries
 * DoubleDiscount and ReachCondition, comes from GetPromoIndexData. A missing header makes the
 * whole result null. GetPromoDetailData then fills Details in one of two ways. In the total style,
 * every threshold the database finds at or below the bill total is taken as is. Otherwise, each
 * bill line is paired by Pid with the lowest threshold it reaches, yielding at most one detail per
 * line, flagged and given a CalQty according to ReachCondition.
 */
using System;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.PromoTypes;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using Galbenia;
using System.Data;
using Galbenia.Web;
using TelriDor.Web.CommonModules.EntityHelper;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class PromoTypeEnoughSpecialPrice : ParamsPagerController<PromoTypeDetailsPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The key is reset before loading, so a save request ends with a null data source.
            Context["PromoDataSource"] = null;
            if (!pageParams.IsSave)
            {
                Context["PromoDataSource"] = GetPromoRuleData(pageParams);
            }
        }

        public PromoTypesDto GetPromoRuleData(PromoTypeDetailsPageParam pageParams)
        {
            int id = pageParams.ID;
            //基本信息
            PromoTypesDto promoDto = new PromoTypesDto();
            promoDto = GetPromoIndexData(id, promoDto);
            // Without a rule header, the detail step is skipped and the page receives null.
            if (promoDto == null)
            {
                return null;
            }

            // The converted header object does not carry these values, so they are copied from the
            // page parameters after loading.
            promoDto.ID = pageParams.ID;
            promoDto.PromoType = PromoType.EnoughSpecialPrice;

            promoDto.TotalMoney = pageParams.TotalMoney;

            //促销明细数据
            promoDto = GetPromoDetailData(id, pageParams, promoDto);
            return promoDto;
        }

        /// <summary>
        /// 获取促销规则基本信息
        /// </summary>
        /// <param name="id">促销规则ID</param>
        /// <param name="promoDto">促销信息</param>
        /// <returns></returns>
        public PromoTypesDto GetPromoIndexData(int id, PromoTypesDto promoDto)
        {
            // Here any CalculateStyle other than 0 reads as '按商品分别计算', and ReachCondition
            // is read as its stored number. Only the text '按总计' selects the total branch
            // below.
            var sql = string.Format(@"  SELECT  ID ,BillCode,FullName,DoubleDiscount,
                                                                CASE when CalculateStyle =0 then '按总计' else '按商品分别计算' end as CalculateStyle, 
                                                                ReachCondition 
                                                                FROM dbo.Bas_PromoRule WHERE id ={0} ", id);

            DataRow row;
            // Opens one context for the header query and disposes it at once.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                row = context.ExecuteFirstRowSQL(sql);
            }
            // Null tells GetPromoRuleData that no rule with this id exists.
            if (row == null)
            {
                return null;
            }
            else
            {
                promoDto = row.DataRowConvertEntity<PromoTypesDto>();
            }
            return promoDto;
        }
        /// <summary>
        /// 获取促销规则明细信息
        /// </summary>
        /// <param name="id">促销规则ID</param>
        /// <param name="pageParam">页面参数</param>
        /// <param name="promoDto">促销信息</param>
        /// <returns></returns>
        public PromoTypesDto GetPromoDetailData(int id, PromoTypeDetailsPageParam pageParam, PromoTypesDto promoDto)
        {
            // The bill total quantity is placed straight into the SQL text, both as the BuyQty
            // bound and as the TotalQty column.
            decimal? totalQty = pageParam.TotalQty;
            var sql = string.Empty;
            // Only CalculateStyle 0 produces this label, so every other stored value follows the
            // per-line branch.
            if (promoDto.CalculateStyle == "按总计")
            {
                // In the total style, only rows with BuyQty at or below the bill total are
                // returned. All of them become details, with Flag fixed to '>='.
                sql = string.Format(@"
                                                        SELECT BuyQty,DisCount,OtherTotal,Pid,Qty,{0} AS TotalQty,
                                                          (select UserCode from   bas_ptype  where ID=pid) as UserCode,
                                                          (select FullName from   bas_ptype  where ID=pid) as FullName,
                                                            '>=' AS Flag
                                                           FROM Bas_PromoRule_PType_Detail
                                                           WHERE PromoRuleID = {1}
                                                            AND BuyQty<={0}
                                                            AND pid IN(SELECT pid FROM F_GetManDetailPTypeIncludeCombination({2}))
                                                            ORDER BY BuyQty", totalQty, id, SessionManager.EID);

                DataTable dt = new DataTable();
                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    dt = context.QueryDataTable(sql);
                }

                // An empty total-style result keeps the header and leaves Details as it was.
                if (dt == null || dt.Rows.Count <= 0)
                {
                    return promoDto;
                }

                // Details is replaced wholesale by the converted rows, with Flag and TotalQty
                // supplied by the query.
                promoDto.Details = dt.DataTableConvertEntityList<PromoDetail>();
            }
            else
            {
                // This query returns all of the rule's thresholds, ordered by BuyQty, and the
                // loops below apply the quantity test.
                sql = string.Format(@"
                                                        SELECT BuyQty,DisCount,OtherTotal,Pid,Qty,{0} AS TotalQty,
                                                          (select UserCode from   bas_ptype  where ID=pid) as UserCode,
                                                          (select FullName from   bas_ptype  where ID=pid) as FullName
                                                           FROM Bas_PromoRule_PType_Detail
                                                           WHERE PromoRuleID = {1}
                                                            AND pid IN(SELECT pid FROM F_GetManDetailPTypeIncludeCombination({2}))
                                                            ORDER BY BuyQty", totalQty, id , SessionManager.EID);

                DataTable dt = new DataTable();
                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    dt = context.QueryDataTable(sql);
                }
                
                // An empty per-line result returns null rather than the header dto.
                if (dt == null || dt.Rows.Count == 0)
                {
                    return null;
                }
                // For each bill line, the first row that satisfies the test ends the inner loop,
                // so at most one detail is added per line.
                foreach (var row in pageParams.BillDetail)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The Pids are compared through ToString on both sides, so a null Pid and
                        // a DBNull column both read as an empty string and match.
                        if (dr["Pid"].ToString() != row.Pid.ToString())
                        {
                            continue;
                        }
                        // Any ReachCondition other than 1 produces Flag '>='. The value 1 produces
                        // '>', and both use the same quantity test.
                        if (promoDto.ReachCondition != 1)
                        {
                            // Rows are ascending, so the first matching row for this Pid is its
                            // smallest threshold. For example, thresholds 2 and 5 with line
                            // quantity 6 select 2.
                            if (row.Qty >= Convert.ToDecimal(dr["BuyQty"]))
                            {
                                // Product name and code are taken from the bill line, and the
                                // discount amounts from the threshold row.
                                PromoDetail item = new PromoDetail();

                                item.TotalQty = row.Qty;
                                item.BuyQty = Convert.ToDecimal(dr["BuyQty"]);
                                item.Flag = ">=";
                                item.Pid = row.Pid;
                                item.FullName = row.FullName;
                                item.UserCode = row.UserCode;
                                item.OtherTotal = Convert.ToDecimal(dr["OtherTotal"]);
                                item.Qty = Convert.ToDecimal(dr["Qty"]);
                                // For example, with line quantity 6 and BuyQty 2, ReachCondition 0
                                // gives CalQty 2 and any value besides 0 or 1 gives 6.
                                if (promoDto.ReachCondition == 0)
                                {
                                    item.CalQty = item.BuyQty;
                                }
                                else if (promoDto.ReachCondition == 1)
                                {
                                    item.CalQty = row.Qty - item.BuyQty;
                                }
                                else
                                {
                                    item.CalQty = row.Qty;
                                }

                                promoDto.Details.Add(item);
                                // Leaving the row loop here keeps larger thresholds from adding a
                                // second detail for the same line.
                                break;
                            }
                        }
                        else
                        {
                            if (row.Qty >= Convert.ToDecimal(dr["BuyQty"]))

                            {
                                PromoDetail item = new PromoDetail();

                                item.TotalQty = row.Qty;
                                item.BuyQty = Convert.ToDecimal(dr["BuyQty"]);
                                item.Flag = ">";
                                item.Pid = row.Pid;
                                item.FullName = row.FullName;
                                item.UserCode = row.UserCode; 
                                item.OtherTotal = Convert.ToDecimal(dr["OtherTotal"]);
                                item.Qty = Convert.ToDecimal(dr["Qty"]);
                                if (promoDto.ReachCondition == 0)
                                {
                                    item.CalQty = item.BuyQty;
                                }
                                else if (promoDto.ReachCondition == 1)
                                {
                                    // With ReachCondition 1, CalQty is the quantity beyond the
                                    // threshold: 6 − 2 gives 4.
                                    item.CalQty = row.Qty - item.BuyQty;
                                }
                                else
                                {
                                    item.CalQty = row.Qty;
                                }
                                promoDto.Details.Add(item);
                                break;
                            }
                        }
                    }
                }
            }
            // A bill line whose Pid matches no row, or whose quantity is under every threshold,
            // contributes no detail.
            return promoDto;
        }
    }


}
