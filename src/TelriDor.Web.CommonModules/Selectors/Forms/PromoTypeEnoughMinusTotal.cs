/*
 * Builds the data source for a PromoType.EnoughMinusTotal rule page, stored by Initialize in
 * Context["PromoDataSource"] unless the request is a save. GetPromoRuleData returns null when the
 * rule header is missing. Otherwise it sets ID, type and TotalMoney and passes the dto to
 * GetPromoDetailData. In the total style, the database selects the thresholds and each returned
 * row becomes a detail directly. In the other styles, each bill line is matched by Pid to the
 * rule's rows and yields at most one detail, with Flag and CalQty chosen by ReachCondition. An
 * empty per-line query returns null, while an empty total query returns the header dto.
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
    public class PromoTypeEnoughMinusTotal : ParamsPagerController<PromoTypeDetailsPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The key is cleared first, so a save request leaves the data source set to null.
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
            // A missing rule header makes the whole result null, so no detail query runs.
            if (promoDto == null)
            {
                return null;
            }

            // GetPromoIndexData replaces the passed object with one converted from the row, so
            // these values are applied afterwards.
            promoDto.ID = pageParams.ID;
            promoDto.PromoType = PromoType.EnoughMinusTotal;
            promoDto.TotalMoney = pageParams.TotalMoney;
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
            // CalculateStyle is turned into display text here; ReachCondition stays numeric. The detail
            // step compares CalculateStyle to '按总计', so those labels must stay in step with it.
            var sql = string.Format(@" SELECT ID ,BillCode,FullName,
                                                            CASE CalculateStyle WHEN 0 THEN '按总计' WHEN 1 THEN '按商品分别计算' WHEN 2 THEN '按商品捆绑计算' END AS CalculateStyle,
                                                            ReachCondition
                                                            FROM dbo.Bas_PromoRule WHERE id ={0} ", id);

            DataRow row;
            // A context is created and disposed for this single query.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                row = context.ExecuteFirstRowSQL(sql);
            }
            // Returning null here lets GetPromoRuleData stop before the detail step.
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
            // The bill's total quantity feeds the total style's SQL filter and is echoed into
            // every row as TotalQty.
            decimal? totalQty = pageParam.TotalQty;
            var sql = string.Empty;
            // The label comes from the header query's CASE, so CalculateStyle 1, 2 or any unmapped
            // code all take the per-line branch.
            if (promoDto.CalculateStyle == "按总计")
            {
                // In the total style, the database filters to rows whose BuyQty is at or below the
                // bill total. Every such row becomes a detail, each flagged '>='.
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

                // When no threshold is at or below the total, the header dto goes back with its
                // Details untouched.
                if (dt == null || dt.Rows.Count <= 0)
                {
                    return promoDto;
                }

                // Details is replaced by the converted rows, which take Flag '>=' and TotalQty
                // from the query's own columns.
                promoDto.Details = dt.DataTableConvertEntityList<PromoDetail>();
            }
            else
            {
                // This query has no BuyQty filter, so every threshold of the rule comes back
                // ascending and the quantity tests happen in code.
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
                
                // Unlike the total style, an empty result here discards the header and returns
                // null.
                if (dt == null || dt.Rows.Count == 0)
                {
                    return null;
                }
                // Each bill line is tested against the rows, and the inner loop stops at its first
                // match, so a line adds at most one detail.
                foreach (var row in pageParams.BillDetail)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Both Pids are compared as strings, so the values match even when their
                        // types differ. A null Pid and a DBNull both become an empty string.
                        if (Convert.ToString(dr["Pid"]) != Convert.ToString(row.Pid))
                        {
                            continue;
                        }
                        // ReachCondition 1 takes the second branch, which marks the detail '>'
                        // instead of '>='. Both branches test the line quantity with >=.
                        if (promoDto.ReachCondition != 1)
                        {
                            // Because rows are ascending, the first row met for this Pid holds its
                            // smallest threshold, and falling short of it means larger ones fail
                            // too. For example, thresholds 3 and 6 with quantity 8 give BuyQty 3.
                            if (row.Qty >= Convert.ToDecimal(dr["BuyQty"]))
                            {
                                // FullName and UserCode come from the bill line, while OtherTotal
                                // and Qty come from the threshold row.
                                PromoDetail item = new PromoDetail();

                                item.TotalQty = row.Qty;
                                item.BuyQty = Convert.ToDecimal(dr["BuyQty"]);
                                item.Flag = ">=";
                                item.Pid = row.Pid;
                                item.FullName = row.FullName;
                                item.UserCode = row.UserCode;
                                item.OtherTotal = Convert.ToDecimal(dr["OtherTotal"]);
                                item.Qty = Convert.ToDecimal(dr["Qty"]);
                                // CalQty depends on ReachCondition. For example, with quantity 8
                                // and BuyQty 3, value 0 gives 3, value 1 gives 5 and any other
                                // value gives 8.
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
                                // Stops scanning rows for this line once one detail is added.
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
                                    // ReachCondition is 1 in this branch, so CalQty is the excess
                                    // over the threshold: 8 − 3 gives 5.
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
            // In the per-line style, a bill line whose Pid has no reached threshold simply adds
            // nothing.
            return promoDto;
        }
    }


}
