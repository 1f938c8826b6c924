/*
 * Loads one buy-over-discount rule and the tiers that the order total reaches. GetPromoRuleData
 * reads the rule header through GetPromoIndexData and stamps the id, type and caller's total on
 * the result. GetPromoDetailData then reads the tiers whose buytotal does not exceed that total
 * and sets the rule's Discount from them. Initialize stores the result in Context under
 * PromoDataSource unless the page is saving, and PromoListSelector calls GetPromoRuleData directly
 * to test whether the rule applies.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.PromoTypes;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class PromoTypeBuyOverDiscount : ParamsPagerController<PromoTypeDetailsPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["PromoDataSource"] = null;
            // On a save request the context keeps null and no query runs.
            if (!pageParams.IsSave)
            {
                Context["PromoDataSource"] = GetPromoRuleData(pageParams);
            }
        }

        public PromoTypesDto GetPromoRuleData(PromoTypeDetailsPageParam pageParams)
        {
            int id = pageParams.ID;
            PromoTypesDto data = new PromoTypesDto();
            // Returns null when the rule id is missing, and no rule data is returned then.
            data = GetPromoIndexData(id, data);
            if (data == null)
            {
                return null;
            }
            // These fields are set after the header read because GetPromoIndexData returns a new
            // DTO built from the row, not the one passed in; TotalMoney must be set before the
            // detail read, which binds it as @total.
            data.ID = pageParams.ID;
            data.PromoType = PromoType.BuyOverDiscount;
            data.TotalMoney = pageParams.TotalMoney;
            data = GetPromoDetailData(id, data);
            return data;
        }

        public PromoTypesDto GetPromoIndexData(int id, PromoTypesDto promoDto)
        {
            string sql = string.Format($@"SELECT ID ,BillCode,AccumulatedProfits,FullName,DoubleDiscount 
                                                            FROM dbo.Bas_PromoRule WHERE id = @id ");
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@id", id);
                DataRow dr = dbcontext.ExecuteFirstRowSQL(sql, param, null);
                if (dr == null)
                {
                    return null;
                }
                // The promoDto argument is replaced, not filled, so any values the caller set on
                // it are lost.
                promoDto = EntityHelper.DataAssembly.DataRowConvertEntity<PromoTypesDto>(dr);
                return promoDto;
            }
        }

        public PromoTypesDto GetPromoDetailData(int id, PromoTypesDto promoDto)
        {
            // Every returned tier carries Flag '>=', so IsMatched accepts the rule as soon as one
            // tier is within the total; rows above the total are never read.
            string sql = string.Format($@" SELECT PromoStylePtype,PromoStyleDiscount,
                                                    BuyTotal, Pid,Qty,OtherTotal,Discount,
                                                    '>=' AS Flag
                
                                            FROM Bas_PromoRule_PType_Detail
                                        WHERE PromoRuleID = @id
                                            AND     buytotal<=@total
                                        -- AND pid IN(SELECT pid FROM F_GetManDetailPTypeIncludeCombination(@total))
                                        ORDER BY buytotal desc ");
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@id", id);
                param.Add("@total", promoDto.TotalMoney);
                DataTable dt = dbcontext.QueryDataTable(sql, param, null, null, System.Data.CommandType.Text, true);
                if (dt == null || dt.Rows.Count <= 0)
                {
                    // With no reachable tier, Details and Discount are left as the header read set
                    // them.
                    return promoDto;
                }
                promoDto.Details = EntityHelper.DataAssembly.DataTableConvertEntityList<PromoDetail>(dt);
                // The rows are ordered by buytotal descending and walked from the end, so the last
                // assignment leaves the discount of the highest qualifying tier; for totals 300 and
                // 100 with an order of 350, the discount of the 300 tier is kept.
                for (int i = promoDto.Details.Count - 1; i >= 0; i--)
                {
                    promoDto.Discount = promoDto.Details[i].Discount;
                }
                return promoDto;
            }
        }
    }
}
