/*
 * Works out a buy-enough-quantity discount promotion for a bill. Initialize stores the result
 * under PromoDataSource unless the page is saving. GetPromoRuleData loads the rule header by id,
 * stamps ID, type and bill total onto it, then has GetPromoDetailData fill Details. In total mode
 * the query itself filters tiers against the bill's total quantity. In per-item mode each bill
 * line from base.pageParams is matched by Pid against the tiers in code, and at most one detail is
 * added per line, with its CalQty chosen from ReachCondition.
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
    /// 买满数量，折扣商品
    /// </summary>
    public class PromoTypeEnoughDiscount : ParamsPagerController<PromoTypeDetailsPageParam>
    {

        public override void Initialize()
        {
            base.Initialize();
            // Clearing the entry first means a saving request finds PromoDataSource null.
            this.Context["PromoDataSource"] = null;
            if (!base.pageParams.IsSave)
            {
                // The result is computed only when the page is not saving.
                this.Context["PromoDataSource"] = this.GetPromoRuleData(base.pageParams);
            }
        }

        /// <summary>
        /// 获取促销规则数据
        /// </summary>
        public PromoTypesDto GetPromoRuleData(PromoTypeDetailsPageParam pageParams)
        {

            int id = pageParams.ID;

            // This object is only passed through: GetPromoIndexData builds a new entity from the
            // row and discards it.
            PromoTypesDto promoDto = new PromoTypesDto();
            // If no rule row exists, promoDto becomes null and no result is returned.
            promoDto = this.GetPromoIndexData(id, promoDto);//获取主表信息
            if (promoDto == null)
            {
                return null;
            }

            // These three values are set after the row conversion, so they overwrite whatever the
            // header row supplied. TotalMoney is not read by the detail logic here, which works on
            // quantities.
            promoDto.ID = pageParams.ID;
            promoDto.PromoType = PromoType.EnoughDiscount;
            promoDto.TotalMoney = pageParams.TotalMoney;

            // This can still return null when the rule exists but per-item mode finds no tier
            // rows, so a non-null header does not guarantee a result.
            promoDto = this.GetPromoDetailData(id, pageParams, promoDto);//获取买满折扣方式多档行

            return promoDto;
        }

        /// <summary>
        /// 获取主表信息
        /// </summary>
        public PromoTypesDto GetPromoIndexData(int id, PromoTypesDto promoDto)
        {

            // CalculateStyle comes back as a text label and ReachCondition as its stored number,
            // which the code below compares with 0 and 1.
            string sql = string.Format($@" SELECT ID ,BillCode,FullName,DoubleDiscount,
                                                            CASE when CalculateStyle =0 then '按总计' when CalculateStyle =1 then '按商品分别计算' else '' end as CalculateStyle,
                                                            ReachCondition 
                                                            FROM dbo.Bas_PromoRule WHERE id =@id ");
            // The id is passed to the query as the @id parameter rather than formatted into the
            // text.
            DataRow dr;
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parame = new SqlDbParameters();
                parame.Add("@id", id);
                dr = ctx.ExecuteFirstRowSQL(sql, parame);
            }
            if (dr == null)
            {
                return null;
            }
            // The result comes only from the row; the promoDto argument has no effect on it.
            promoDto = DataAssembly.DataRowConvertEntity<PromoTypesDto>(dr);
            return promoDto;
        }

        /// <summary>
        /// 获取大于BuyTotal的最小值（明细行）
        /// </summary>
        public PromoTypesDto GetPromoDetailData(int id, PromoTypeDetailsPageParam pageParam, PromoTypesDto promoDto)
        {
            // TotalQty is bound as @totalQty in both queries, but only the total-mode WHERE clause
            // filters on it. The per-item query only echoes it back as the TotalQty column.
            decimal? totalQty = pageParam.TotalQty;//商品总数量
            // The branch below depends on the label built in GetPromoIndexData: stored 0 gives the
            // total label, while 1 or any other value (which yields an empty string) goes to the
            // per-item branch.
            string sql = string.Empty;

            // Total mode returns every tier whose BuyQty is at most the bill's total quantity, in
            // ascending order, and each row is pre-flagged ">=" by the SQL.
            if (promoDto.CalculateStyle == "按总计")
            {
                sql = string.Format($@"
                                                    SELECT BuyQty,DisCount,OtherTotal,Pid,Qty,@totalQty AS TotalQty,
                                                        (select UserCode from   bas_ptype  where ID=pid) as UserCode,
                                                        (select FullName from   bas_ptype  where ID=pid) as FullName,
                                                        '>=' AS Flag
                                                        FROM Bas_PromoRule_PType_Detail
                                                        WHERE PromoRuleID = @id
                                                        AND BuyQty<=@totalQty
                                                        AND pid IN(SELECT pid FROM F_GetManDetailPTypeIncludeCombination(@eid))
                                                        ORDER BY BuyQty");

                DataTable dt = new DataTable();
                using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parame = new SqlDbParameters();
                    parame.Add("@totalQty", totalQty);
                    parame.Add("@id", id);
                    parame.Add("@eid", SessionManager.EID);
                    dt = ctx.QueryDataTable(sql, parame, null, null, CommandType.Text, true);
                }
                if (dt == null || dt.Rows.Count <= 0)
                {
                    return promoDto;
                }
                // Details is replaced with every qualifying tier, not just the best one. For
                // example, tiers of 5, 10 and 20 with a total quantity of 12 yield the 5 and 10
                // tiers, both carrying the ">=" flag from the SQL.
                promoDto.Details = DataAssembly.DataTableConvertEntityList<PromoDetail>(dt);

                return promoDto;
            }
            else
            {
                // This query has no BuyQty filter and no Flag column; each line's own Qty is
                // checked against the tiers in the loop below.
                sql = string.Format($@"
                                                    SELECT BuyQty,DisCount,OtherTotal,Pid,Qty,@totalQty AS TotalQty,
                                                        (select UserCode from   bas_ptype  where ID=pid) as UserCode,
                                                        (select FullName from   bas_ptype  where ID=pid) as FullName
                                                        FROM Bas_PromoRule_PType_Detail
                                                        WHERE PromoRuleID = @id
                                                        AND pid IN(SELECT pid FROM F_GetManDetailPTypeIncludeCombination(@eid))
                                                        ORDER BY BuyQty");

                DataTable dtBuyQty = new DataTable();
                using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parame = new SqlDbParameters();
                    parame.Add("@totalQty", totalQty);
                    parame.Add("@id", id);
                    parame.Add("@eid", SessionManager.EID);
                    dtBuyQty = ctx.QueryDataTable(sql, parame, null, null, CommandType.Text, true);
                }
                if (dtBuyQty == null || dtBuyQty.Rows.Count == 0)
                {
                    // Per-item mode with no tiers returns null, while total mode returns the rule
                    // unchanged; callers have to handle both.
                    return null;
                }
                // This reads base.pageParams rather than the pageParam argument. For pages built
                // through Initialize they are the same object.
                foreach (var dtBuyQtyRow in base.pageParams.BillDetail)
                {
                    // Tiers are in ascending order and the loop breaks on the first tier reached,
                    // so each bill line gets the lowest qualifying tier, not the highest.
                    foreach (DataRow row in dtBuyQty.Rows)
                    {
                        // Pids are compared as strings, so the database value and the bill line's
                        // int Pid match on their text form.
                        if (Convert.ToString(row["Pid"]) != Convert.ToString(dtBuyQtyRow.Pid))
                        {
                            continue;
                        }
                        // Both branches apply the same Qty >= BuyQty test. They differ only in the
                        // Flag text, ">=" here and ">" below, and in which CalQty cases can occur.
                        if (promoDto.ReachCondition != 1)
                        {
                            if (dtBuyQtyRow.Qty >= Convert.ToDecimal(row["BuyQty"]))
                            {
                                PromoDetail detail = new PromoDetail
                                {
                                    TotalQty = dtBuyQtyRow.Qty,
                                    BuyQty = Convert.ToDecimal(row["BuyQty"]),
                                    Flag = ">=",
                                    Pid = dtBuyQtyRow.Pid,
                                    FullName = dtBuyQtyRow.FullName,
                                    UserCode = dtBuyQtyRow.UserCode,
                                    OtherTotal = Convert.ToDecimal(row["OtherTotal"]),
                                    Qty = Convert.ToDecimal(row["Qty"])
                                };
                                // CalQty is the quantity the discount applies to. With 0, only the
                                // threshold counts; with 1, only the excess counts; anything else
                                // uses the whole line. For example, a qty of 12 with a BuyQty of
                                // 10 gives 10, 2 or 12.
                                if(promoDto.ReachCondition == 0)
                                {
                                    detail.CalQty = detail.BuyQty;
                                }
                                else if (promoDto.ReachCondition == 1)
                                {
                                    detail.CalQty = dtBuyQtyRow.Qty - detail.BuyQty;
                                }
                                else
                                {
                                    // Inside this branch ReachCondition is never 1, so this case
                                    // covers every value other than 0 and the whole line quantity
                                    // is used.
                                    detail.CalQty = dtBuyQtyRow.Qty;
                                }
                                // Breaking right after the add keeps a single detail per bill line
                                // even when several tiers share its Pid.
                                promoDto.Details.Add(detail);
                                break;
                            }
                        }
                        else if (dtBuyQtyRow.Qty >= Convert.ToDecimal(row["BuyQty"]))
                        {
                            // With ReachCondition 1 the line still qualifies at exactly BuyQty.
                            // For example, a qty of 10 against a BuyQty of 10 adds a ">" detail
                            // whose CalQty is 0.
                            PromoDetail detail = new PromoDetail
                            {
                                TotalQty = dtBuyQtyRow.Qty,
                                BuyQty = Convert.ToDecimal(row["BuyQty"]),
                                Flag = ">",
                                Pid = dtBuyQtyRow.Pid,
                                FullName = dtBuyQtyRow.FullName,
                                UserCode = dtBuyQtyRow.UserCode,
                                OtherTotal = Convert.ToDecimal(row["OtherTotal"]),
                                Qty = Convert.ToDecimal(row["Qty"])
                            };
                            // ReachCondition is always 1 in this branch, so only the
                            // excess-quantity case runs and CalQty is the line quantity minus
                            // BuyQty.
                            if (promoDto.ReachCondition == 0)
                            {
                                detail.CalQty = detail.BuyQty;
                            }
                            else if (promoDto.ReachCondition == 1)
                            {
                                detail.CalQty = dtBuyQtyRow.Qty - detail.BuyQty;
                            }
                            else
                            {
                                detail.CalQty = dtBuyQtyRow.Qty;
                            }
                            promoDto.Details.Add(detail);
                            break;
                        }
                    }
                }
            }
            // In per-item mode, bill lines with no matching Pid or no reached tier add nothing, so
            // Details holds only the lines that qualified.
            return promoDto;
        }
    }
}
