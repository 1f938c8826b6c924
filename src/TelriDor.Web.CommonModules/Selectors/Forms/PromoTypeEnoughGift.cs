/*
 * Builds the data source for a PromoType.EnoughGift rule page. Initialize calls GetPromoRuleData
 * unless the request is a save, and stores the result in Context["PromoDataSource"].
 * GetPromoRuleData loads the rule header through GetPromoIndexData, sets ID, type and TotalMoney
 * from the page parameters, and then passes the dto to GetPromoDetailData. That step reads the
 * rule's threshold rows and keeps the highest threshold reached. It does this once against the
 * bill's TotalQty in the total style, or once per bill line otherwise. When AccumulatedProfits is
 * set, it scales the gift Qty and OtherTotal by how many times that threshold fits.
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
    public class PromoTypeEnoughGift : ParamsPagerController<PromoTypeDetailsPageParam>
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
            // When no header row exists, the fresh dto is kept, so detail processing still runs on
            // whatever defaults a new PromoTypesDto has.
            promoDto = GetPromoIndexData(id, promoDto) ?? promoDto;

            // GetPromoIndexData returns a new object converted from the row, so these fields are
            // set afterwards from the page parameters.
            promoDto.ID = pageParams.ID;
            promoDto.PromoType = PromoType.EnoughGift;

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
            // Turns the numeric CalculateStyle into text labels, and any code outside 0–2 yields
            // NULL. The detail step takes the total branch only on the label '按总计'.
            // AccumulatedProfits decides whether gifts are multiplied.
            var sql = string.Format(@" SELECT ID ,BillCode,FullName,AccumulatedProfits,
                                                            CASE CalculateStyle WHEN 0 THEN '按总计' WHEN 1 THEN '按商品分别计算' WHEN 2 THEN '按商品捆绑计算' END AS CalculateStyle,
                                                            GiftsType
                                                            FROM dbo.Bas_PromoRule WHERE id ={0} ", id);

            DataRow row;
            // Each query opens its own context from the factory and disposes it before the row is
            // used.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                row = context.ExecuteFirstRowSQL(sql);
            }
            // Null signals a missing rule, and GetPromoRuleData then falls back to its empty dto.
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
            var profits = promoDto.AccumulatedProfits;
            // The bill's total quantity is nullable, and a null compares false against every
            // threshold below.
            decimal? totalQty = pageParams.TotalQty;
            
            var sql = string.Empty;
            // Rows come back in ascending BuyQty, and the backward scans below depend on that
            // order. Only products returned by F_GetManDetailPTypeIncludeCombination for the
            // session EID are included. Multiple starts at 1.
            sql = string.Format(@"  SELECT  Id,BuyQty,Pid,OtherTotal,Qty,1 as Multiple
                                    FROM Bas_PromoRule_PType_Detail
                                    WHERE PromoRuleID = {0}
                                    AND pid IN(SELECT pid FROM F_GetManDetailPTypeIncludeCombination({1}))
                                    ORDER BY BuyQty", id, SessionManager.EID);

            DataTable dt = new DataTable();
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = context.QueryDataTable(sql);
            }

            // With no threshold rows, the header dto is returned without adding any details.
            if (dt == null || dt.Rows.Count <= 0)
            {
                return promoDto;
            }

            if (promoDto.CalculateStyle == "按总计")
            {
                decimal? queryBuyQty = 0;
                decimal? queryOtherTotal = 0;

                // Scanning the ascending rows from the end finds the largest BuyQty not above
                // totalQty. For example, thresholds 5, 10 and 20 with a total of 12 give 10. If
                // none is reached, queryBuyQty stays 0.
                for (int i = dt.Rows.Count - 1; i >= 0; i--)
                {
                    System.Data.DataRow dataRow = dt.Rows[i];
                    if (totalQty >= Convert.ToDecimal(dataRow["BuyQty"]))
                    {
                        queryBuyQty = (decimal)dataRow["BuyQty"];
                        queryOtherTotal = totalQty; break;
                    }
                }
                // A second pass adds every row that shares the chosen BuyQty, so several gifts
                // defined on the same threshold all appear.
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    if (queryBuyQty == Convert.ToDecimal(row["BuyQty"]))
                    {
                        var item = row.DataRowConvertEntity<PromoDetail>();
                        item.Pid = null;//其他商品存的是解绑后的商品ID，pid为空
                        item.TotalQty = queryOtherTotal;
                        item.Flag = ">=";

                        if (profits)
                        {
                            // The int cast drops the fraction. For example, a total of 25 on
                            // BuyQty 10 gives Multiple 2, which doubles Qty and OtherTotal.
                            item.Multiple = (int)(queryOtherTotal / queryBuyQty);
                            item.Qty = item.Qty * item.Multiple;
                            item.OtherTotal = item.OtherTotal * item.Multiple;
                        }

                        promoDto.Details.Add(item);
                    }
                }
            }
            else
            {
                // In the per-line styles, each bill line is measured on its own quantity against
                // all threshold rows.
                foreach (var detail in pageParams.BillDetail)
                {
                    // These are reset for each line. A line that reaches no threshold keeps
                    // detailBuyQty at 0, and then only rows with BuyQty 0 would match.
                    decimal detailBuyQty = 0;
                    int? detailPid = null;
                    decimal detailTotalQty = 0;
                    for (int i = dt.Rows.Count - 1; i >= 0; i--)
                    {
                        System.Data.DataRow dataRow = dt.Rows[i];
                        if (detail.Qty >= Convert.ToDecimal(dataRow["BuyQty"]))
                        {
                            detailBuyQty = (decimal)dataRow["BuyQty"];
                            detailPid = detail.Pid;
                            detailTotalQty = detail.Qty; break;
                        }
                    }
                    // Rows are not filtered by product here, so every row at the chosen threshold
                    // is added and stamped with the line's Pid.
                    foreach (System.Data.DataRow row in dt.Rows)
                    {
                        if (detailBuyQty == System.Convert.ToDecimal(row["BuyQty"]))
                        {
                            var item = row.DataRowConvertEntity<PromoDetail>();
                            item.Pid = detailPid;
                            item.TotalQty = detailTotalQty;
                            item.Flag = ">=";
                            if (profits)
                            {
                                // This is the same truncating multiple, taken per line. For
                                // example, a quantity of 7 on threshold 3 gives 2.
                                item.Multiple = (int)(detailTotalQty / detailBuyQty);
                                item.Qty = item.Qty * item.Multiple;
                                item.OtherTotal = item.OtherTotal * item.Multiple;
                            }


                            promoDto.Details.Add(item);
                        }
                    }



                }

            }

            return promoDto;
        }
    }


}
