/*
 * Builds the data for a spend-over-amount, minus-amount promotion page, and Initialize stores it
 * under Context["PromoDataSource"] (left null when the page is saving). GetPromoRuleData runs
 * three steps in a fixed order, passing one PromoTypesDto along. GetPromoIndexData loads the rule
 * row, including the accumulation switch, reach condition and calculation style as text.
 * GetPromoDetailData loads the tiers sorted by BuyTotal ascending and flags the ones that are
 * reached. CalReduceMoney then derives the discount from those tiers. The later steps depend on
 * CalculateStyle holding the exact text the first query produces, and on Details being in
 * ascending order, because their loops walk down from the last index to find the highest tier
 * first.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.PromoTypes;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Linq;
using TelriDor.Web.CommonModules.EntityHelper;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using TelriDor.Repository;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 买满行为【金额】 优先达成那档——减【金额】总计  备注：满减烈性
    /// </summary>
    public class PromoTypeBuyOverMinusTotal : ParamsPagerController<PromoTypeDetailsPageParam>
    {

        public override void Initialize()
        {
            base.Initialize();
            // The context value is reset first so that a save request leaves no rule data behind.
            this.Context["PromoDataSource"] = null;
            if (!base.pageParams.IsSave)
            {
                this.Context["PromoDataSource"] = this.GetPromoRuleData(base.pageParams);
            }
        }

        /// <summary>
        /// 获取促销规则数据
        /// </summary>
        public PromoTypesDto GetPromoRuleData(PromoTypeDetailsPageParam pageParams)
        {

            int id = pageParams.ID;

            PromoTypesDto promoDto = new PromoTypesDto();
            // The index row replaces the new object, so if no rule row exists promoDto becomes
            // null and no result is returned.
            promoDto = this.GetPromoIndexData(id, promoDto);//获取主表信息
            if (promoDto == null)
            {
                return null;
            }

            promoDto.ID = pageParams.ID;
            promoDto.PromoType = PromoType.BuyOverMinusTotal;
            promoDto.TotalMoney = pageParams.TotalMoney;

            promoDto = this.GetPromoDetailData(id, pageParams, promoDto);//获取多档行
            promoDto = this.CalReduceMoney(promoDto);//计算优惠后金额

            return promoDto;
        }

        /// <summary>
        /// 获取主表信息
        /// </summary>
        public PromoTypesDto GetPromoIndexData(int id, PromoTypesDto promoDto)
        {
            DataRow dr;
            // CalculateStyle is returned as text: 0 becomes '按总计' (by total) and any other value
            // becomes '按商品分别计算'. The later methods compare against the first string, so the two
            // must stay in step.
            string sql = string.Format($@" SELECT ID ,BillCode,AccumulatedProfits,ReachCondition,FullName,
                                        CASE when CalculateStyle = 0 THEN '按总计' ELSE '按商品分别计算' END AS CalculateStyle
                                        FROM dbo.Bas_PromoRule WHERE id = @id ");
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parame = new SqlDbParameters();
                parame.Add("@id", id);
                // Only the first matching row is used, and a missing rule makes the method return
                // null.
                dr = ctx.ExecuteFirstRowSQL(sql, parame);
            }
            if (dr == null)
            {
                return null;
            }
            promoDto = DataAssembly.DataRowConvertEntity<PromoTypesDto>(dr);
            return promoDto;
        }

        /// <summary>
        /// 获取多档明细行
        /// </summary>
        public PromoTypesDto GetPromoDetailData(int id, PromoTypeDetailsPageParam pageParams, PromoTypesDto promoDto)
        {
            bool isTotalMoneySum = promoDto.CalculateStyle == "按总计" ? true : false;
            // Tiers are sorted by BuyTotal ascending, so the last index holds the highest
            // threshold; every downward loop below depends on this order.
            string sql = string.Format($@" SELECT BuyTotal,OtherTotal  FROM  dbo.Bas_PromoRule_PType_Detail WHERE PromoRuleID=@id ORDER BY buytotal");

            DataTable dt;
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parame = new SqlDbParameters();
                parame.Add("@id", id);
                dt = ctx.QueryDataTable(sql, parame, null, null, CommandType.Text, true);
            }
            // When the rule has no tiers, the dto is returned without Details being assigned.
            if (dt == null || dt.Rows.Count <= 0)
            {
                return promoDto;
            }
            promoDto.Details = DataAssembly.DataTableConvertEntityList<PromoDetail>(dt);
            if (isTotalMoneySum)
            {
                //从高到低循环比较 且 大于总计，匹配优先级已最高的
                decimal? billTotalPtype = promoDto.TotalMoney;
                // In by-total mode the loop walks from the highest tier down and flags only the
                // first tier the bill total reaches. For example, tiers 100, 200 and 500 with a
                // total of 250 flag the 200 tier. A null TotalMoney makes every comparison false,
                // so nothing is flagged.
                for (int i = promoDto.Details.Count - 1; i >= 0; i--)
                {
                    PromoDetail detail = promoDto.Details[i];
                    if (billTotalPtype >= detail.BuyTotal)
                    {
                        promoDto.Details[i].Flag = ">=";
                        break;
                    }
                }
                return promoDto;
            }

            int? reachConditionPtype = promoDto.ReachCondition;
            // In per-item mode each bill line's NTotal is tested against the tiers on its own, and
            // flags set for one line remain when the next line is tested.
            foreach (var billDetail in pageParams.BillDetail)
            {
                decimal billSumPtype = billDetail.NTotal;
                for (int i = promoDto.Details.Count - 1; i >= 0; i--)
                {
                    var detail = promoDto.Details[i];
                    // With ReachCondition 1, only the highest tier the line reaches is examined.
                    // It is flagged only if the amount left over above that tier still reaches
                    // Details[0], the lowest tier, because the inner loop stops after its first
                    // comparison. With tiers 100 and 200, an NTotal of 350 leaves 150 and flags
                    // the 200 tier; 250 leaves 50, flags nothing, and the 100 tier is never tried.
                    if (reachConditionPtype == 1)
                    {
                        if (billSumPtype >= detail.BuyTotal && detail.BuyTotal != null)
                        {
                            decimal? billAboveMoneyPtype = billSumPtype - detail.BuyTotal;

                            foreach (var detailItem in promoDto.Details)
                            {
                                if (billAboveMoneyPtype >= detailItem.BuyTotal)
                                {
                                    promoDto.Details[i].Flag = ">=";
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            break;
                        }
                    }

                    // Any other ReachCondition, null included, flags every tier whose BuyTotal the
                    // line reaches, with no break.
                    if (reachConditionPtype != 1)
                    {
                        if (billSumPtype >= detail.BuyTotal && detail.BuyTotal != null)
                        {
                            promoDto.Details[i].Flag = ">=";
                        }
                    }
                }
            }
            return promoDto;
        }

        /// <summary>
        /// 计算优惠后金额
        /// </summary>
        public PromoTypesDto CalReduceMoney(PromoTypesDto promoDto)
        {
            int ptypeIndex = -1;

            bool isAccumulatedProfits = promoDto.AccumulatedProfits;

            // In per-item mode, a single flagged tier ends the method with ReduceMoney set to -1,
            // the starting value of ptypeIndex. With no flags, the method falls through and
            // computes the discount from TotalMoney, as in by-total mode.
            if (promoDto.CalculateStyle != "按总计")
            {
                //否则如果单品分别计算
                foreach (PromoDetail item in promoDto.Details)
                {
                    if (!string.IsNullOrEmpty(item.Flag))
                    {
                        promoDto.ReduceMoney = (decimal)ptypeIndex;
                        return promoDto;
                    }
                }
            }
            // With accumulation on, tiers are applied greedily from highest to lowest, each as
            // many whole times as the remaining total allows.
            if (isAccumulatedProfits)
            {
                //允许多倍累加
                decimal? totalMoney = promoDto.TotalMoney;
                decimal? reduceMoney = 0;
                //从高到低循环比较 且 大于总计，匹配优先级已最高的
                for (int i = promoDto.Details.Count - 1; i >= 0; i--)
                {
                    //获取当前明细行
                    PromoDetail detail = promoDto.Details[i];

                    //满减金额  满减时 其他总计=满减金额
                    decimal? BuyTotal = detail.BuyTotal;

                    decimal? otherTotal = detail.OtherTotal;

                    if (totalMoney >= BuyTotal)
                    {
                        // The int cast drops the fraction. For example, tiers 100→10 and 300→50
                        // with a total of 750: the 300 tier fits twice (100 off, 150 left), then
                        // the 100 tier once (10 more off, 50 left), giving a ReduceMoney of 110.
                        int multiple = (int)(totalMoney / BuyTotal).Value;

                        promoDto.Details[i].Multiple = multiple;

                        promoDto.Details[i].OtherTotalAll = multiple * otherTotal;//其他金额总计 = 优惠倍数 * 满减金额

                        reduceMoney = reduceMoney + (multiple * otherTotal);//优惠后金额总计 = 优惠金额一 + 优惠金额二 + 优惠金额N

                        totalMoney = totalMoney - (multiple * BuyTotal);//剩余总计金额 = 账单总计金额 - 当前匹配金额
                    }
                }
                promoDto.ReduceMoney = reduceMoney;//优惠金额总计
            }
            else
            {
                // Without accumulation, only the highest tier reached counts, and only once. With
                // the same tiers, 750 gives 50 and 80 gives 0.
                int ptypeIndexBuy = -1;

                //不允许多倍累加（防止盗符规则，金额累加）
                decimal? billTotalPtype = promoDto.TotalMoney;
                //循环比较(下标由较大往较小)
                for (int i = promoDto.Details.Count - 1; i >= 0; i--)
                {
                    //常规比较
                    if (billTotalPtype >= promoDto.Details[i].BuyTotal)
                    {
                        ptypeIndexBuy = i;
                        break;
                    }
                }
                if (ptypeIndexBuy != -1)
                {
                    promoDto.Details[ptypeIndexBuy].Multiple = 1;//优惠倍数
                    promoDto.Details[ptypeIndexBuy].OtherTotalAll = promoDto.Details[ptypeIndexBuy].OtherTotal;//优惠后金额总计
                    promoDto.ReduceMoney = promoDto.Details[ptypeIndexBuy].OtherTotal;//优惠后总金额
                }
                else
                {
                    // When no tier is reached, there is no discount.
                    promoDto.ReduceMoney = 0;
                }
            }
            return promoDto;
        }
    }
}
