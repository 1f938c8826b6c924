/*
 * Builds the data for a buy-a-quantity, get-bound-goods promotion page, and Initialize stores it
 * under Context["PromoDataSource"] (left null when the page is saving). GetPromoRuleData loads the
 * rule row by ID and stamps the ID, promotion type and bill total onto it. It then adds one
 * flagged detail for every pairing of a bill line with a rule row whose product and quantity
 * threshold that line meets. No discount amount is computed here.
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
    /// 买满数量，赠送指定商品
    /// </summary>
    public class PromoTypeEnoughBindGoods : ParamsPagerController<PromoTypeDetailsPageParam>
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
            // If no rule row exists, promoDto becomes null and no result is returned.
            promoDto = this.GetPromoIndexData(id, promoDto);//获取主表信息
            if (promoDto == null)
            {
                return null;
            }

            promoDto.ID = pageParams.ID;
            promoDto.PromoType = PromoType.EnoughBindGoods;
            promoDto.TotalMoney = pageParams.TotalMoney;

            promoDto = this.GetPromoDetailData(id, pageParams, promoDto);//获取明细行

            return promoDto;
        }

        /// <summary>
        /// 获取主表信息
        /// </summary>
        public PromoTypesDto GetPromoIndexData(int id, PromoTypesDto promoDto)
        {
            DataRow dr;
            // Only ID, BillCode and FullName are loaded, and a missing rule makes the method
            // return null.
            string sql = string.Format($@"  SELECT   ID,BillCode,FullName FROM dbo.Bas_PromoRule WHERE id =@id ");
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
            promoDto = DataAssembly.DataRowConvertEntity<PromoTypesDto>(dr);
            return promoDto;
        }

        /// <summary>
        /// 获取仓库库存数据（明细行）
        /// </summary>
        public PromoTypesDto GetPromoDetailData(int id, PromoTypeDetailsPageParam pageParam, PromoTypesDto promoDto)
        {
            //获取买满部分表信息
            string sql = string.Format($@"SELECT BuyQty,Pid,OtherTotal,qty,BindPid ,
                                                            (select SaleTax from bas_ptype where id=pid ) as SaleTax
                                                            FROM Bas_PromoRule_PType_Detail 
                                                            WHERE PromoRuleID = @id
                                                            AND Ptypeid IN (SELECT TypeId FROM F_GetManDetailPTypeIncludeCombination(@eid))
                                                            AND BindPtypeid IN (SELECT TypeId FROM F_GetManDetailPTypeIncludeCombination(@eid))
                                                            ORDER BY ptypeid");
            DataTable dtBuyQty = new DataTable();
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parame = new SqlDbParameters();
                parame.Add("@id", id);
                // @eid is the session's EID. A rule row is returned only when both its Ptypeid and
                // its BindPtypeid are in the set that F_GetManDetailPTypeIncludeCombination
                // returns for that EID. SaleTax is looked up for each row from bas_ptype by Pid.
                parame.Add("@eid", SessionManager.EID);
                dtBuyQty = ctx.QueryDataTable(sql, parame, null, null, CommandType.Text, true);
            }
            // When no eligible rule rows exist, Details is left as it was.
            if (dtBuyQty == null || dtBuyQty.Rows.Count <= 0)
            {
                return promoDto;
            }
            // Bill lines come from the controller's pageParams. Every bill line is tried against
            // every rule row, so a line that matches several rows adds several details.
            foreach (var dtBuyQtyRow in base.pageParams.BillDetail)
            {
                int pid = dtBuyQtyRow.Pid;
                decimal qty = dtBuyQtyRow.Qty;
                for (int i = 0; i < dtBuyQty.Rows.Count; i++)
                {
                    DataRow item = dtBuyQty.Rows[i];
                    PromoDetail detail = new PromoDetail();
                    // Multiple is the whole number of times the line's quantity covers BuyQty; for
                    // example, a qty of 7 with a BuyQty of 3 gives 2. It is calculated before the
                    // match test but only kept when the row matches.
                    int Multiple = (int)(qty / Convert.ToDecimal(item["buyqty"]));

                    // Unboxing with (int) requires Pid to come back as a 32-bit integer. A line
                    // matches when its product id equals the row's Pid and its quantity reaches
                    // BuyQty.
                    if (pid == (int)item["Pid"]
                        && qty >= Convert.ToDecimal(item["buyqty"])
                        )
                    {
                        // Only Flag, Multiple and TotalQty are set; the row's OtherTotal, qty,
                        // BindPid and SaleTax are not copied into the detail. promoDto.Details
                        // must already be a list for Add to succeed.
                        detail.Flag = ">=";
                        detail.Multiple = Multiple;
                        detail.TotalQty = qty;
                        promoDto.Details.Add(detail);
                    }
                }
            }
            return promoDto;
        }
    }
}
