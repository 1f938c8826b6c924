/*
 * Loads one buy-over-gift rule with gift rows limited to goods allowed for the session's EID.
 * GetPromoRuleData reads the rule header, keeping a blank DTO if the rule is missing, and stamps
 * the id, type and total. GetPromoDetailData then reads the detail rows and flags those of the
 * highest buytotal tier the total reaches. When AccumulatedProfits is set, it also scales
 * quantities and amounts by how many times each tier fits into the total. Initialize stores the
 * result under PromoDataSource unless the page is saving.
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
    public class PromoTypeBuyOverHandselGif : ParamsPagerController<PromoTypeDetailsPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["PromoDataSource"] = null;
            if (!pageParams.IsSave)
            {
                Context["PromoDataSource"] = GetPromoRuleData(pageParams);
            }
        }
        public PromoTypesDto GetPromoRuleData(PromoTypeDetailsPageParam pageParams)
        {
            int id = pageParams.ID;
            PromoTypesDto data = new PromoTypesDto();
            // A missing header keeps the blank DTO, so this method never returns null and the
            // detail read still runs with only id, type and total set.
            data = GetPromoIndexData(id, data) ?? data;
            data.ID = pageParams.ID;
            data.PromoType = PromoType.BuyOverHandselGif;
            data.TotalMoney = pageParams.TotalMoney;
            data = GetPromoDetailData(id, data);
            return data;
        }

        public PromoTypesDto GetPromoIndexData(int id, PromoTypesDto promoDto)
        {
            string sql = string.Format($@" SELECT ID ,BillCode,AccumulatedProfits,FullName,GiftsType 
                                                            FROM dbo.Bas_PromoRule WHERE id =@id ");
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@id", id);
                DataRow dr = dbcontext.ExecuteFirstRowSQL(sql, param, null);
                if (dr == null)
                {
                    return null;
                }
                promoDto = EntityHelper.DataAssembly.DataRowConvertEntity<PromoTypesDto>(dr);
                return promoDto;
            }
        }

        public PromoTypesDto GetPromoDetailData(int id, PromoTypesDto promoDto)
        {
            bool flag = promoDto.AccumulatedProfits;
            decimal? total = promoDto.TotalMoney;
            // Rows are limited to goods returned by F_GetManDetailPTypeIncludeCombination for the
            // session EID, sorted by ascending buytotal, and start with a multiple of 1; the
            // product code, name and tax rates are looked up in bas_ptype by pid.
            string sql = string.Format($@" SELECT id, BuyTotal, pid, Qty, OtherTotal, 1 as multiple,
                                        (select BuyTax from bas_ptype where ID = pid) as BuyTax,
                                        (select SaleTax from bas_ptype where ID = pid ) as SaleTax,
                                        (select UserCode from   bas_ptype  where ID=pid) as UserCode,
                                        (select FullName from   bas_ptype  where ID=pid) as FullName
                                        FROM Bas_PromoRule_PType_Detail
                                        WHERE PromoRuleID = @id
                                        AND pid IN(SELECT pid FROM F_GetManDetailPTypeIncludeCombination(@eid))
                                        ORDER BY buytotal");
            DataTable dt = new DataTable();
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@id", id);
                param.Add("@eid", SessionManager.EID);
                dt = dbcontext.QueryDataTable(sql, param, null, null, System.Data.CommandType.Text, true);
            }
            // The read finishes and the context is disposed before the rows are processed; with no
            // rows the DTO is returned without Details set here.
            if (dt == null || dt.Rows.Count <= 0)
            {
                return promoDto;
            }
            promoDto.Details = EntityHelper.DataAssembly.DataTableConvertEntityList<PromoDetail>(dt);
            // Walking from the largest buytotal down, the first tier within the total wins: tiers
            // 100, 200 and 300 with a total of 250 give 200. If none is reached, big stays 0 and
            // only rows with a buytotal of 0 get flagged.
            decimal? big = 0;
            for (int i = promoDto.Details.Count - 1; i >= 0; i--)
            {
                if (total >= promoDto.Details[i].BuyTotal)
                {
                    big = promoDto.Details[i].BuyTotal;
                    break;
                }
            }

            for (int i = promoDto.Details.Count - 1; i >= 0; i--)
            {
                // Every row sharing the winning buytotal is flagged, so one tier can offer several
                // gifts.
                if (promoDto.Details[i].BuyTotal == big)
                {
                    promoDto.Details[i].Flag = ">=";
                }
                // Scaling applies to every row, not only flagged ones: with a total of 250, a tier
                // of 100 gets multiple 2, so Qty 1 becomes 2, and the cast drops the fraction. A
                // buytotal of 0 throws a DivideByZeroException, and a null total makes the cast
                // throw an InvalidOperationException.
                if (flag)
                {
                    promoDto.Details[i].Multiple = (int)(total / promoDto.Details[i].BuyTotal);
                    promoDto.Details[i].Qty = promoDto.Details[i].Qty * promoDto.Details[i].Multiple;
                    promoDto.Details[i].OtherTotal = promoDto.Details[i].OtherTotal * promoDto.Details[i].Multiple;
                }
            }
            return promoDto;
        }
    }
}
