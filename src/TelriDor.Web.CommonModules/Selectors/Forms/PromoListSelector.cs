/*
 * Lists the promotions that apply to a bill and answers page calls about a promotion's goods and
 * buy quantities. Initialize runs the base setup, then GetPromoDetails reads candidate rules
 * through a data provider. GetMatchedPromoList keeps each row for which IsMatched finds a flagged
 * detail, and the kept rows become PromoTypeDetail entities stored in Context under
 * PromoDataSource. IsMatched relies on GetPromoRule, which passes the rule id and the bill totals
 * to the per-type controller that builds the rule's details and sets their Flag. GetPromoPtype and
 * CheckPositivePromoQty each open their own database context and read rule details by id.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.PromoTypes;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class PromoListSelector : ParamsPagerController<PromoListSelectorPageParam>
    {
        public PromoListSelector()
        {
        }
        /// <summary>
        /// 初始化界面操作
        /// </summary>
        public override void Initialize()
        {
            //base必须首先加载,用于触发初始化的实现
            base.Initialize();
            // The stored value is null when no rule was read or none matched, so the page has to
            // accept an empty PromoDataSource.
            Context["PromoDataSource"] = GetPromoDetails(pageParams);
        }
        /// <summary>
        /// 获取促销单查询集合
        /// </summary>
        /// <param name="pageParams">查询参数</param>
        /// <returns></returns>
        private PromoListDto GetPromoDetails(PromoListSelectorPageParam pageParams)
        {
            // Candidate rules come from a data provider built on the same page parameters; a
            // missing or empty table ends the method early with null.
            DataTable dt = new PromoListSelectorDataProvider(pageParams).QueryData;
            if (dt == null || dt.Rows.Count <= 0)
            {
                return null;
            }
            // Filtering can remove every row, which also yields null rather than a DTO with an
            // empty list.
            DataTable dt2 = GetMatchedPromoList(pageParams, dt);
            if (dt2 == null || dt2.Rows.Count <= 0)
            {
                return null;
            }
            PromoListDto data = new PromoListDto();
            data.BillType = pageParams.BillType;
            // Details are mapped from the filtered copy, whose columns all have the default string
            // type, so the mapping receives the copied values as strings.
            data.Details = EntityHelper.DataAssembly.DataTableConvertEntityList<PromoTypeDetail>(dt2);
            foreach (PromoTypeDetail item in data.Details)
            {
                item.PromoType = PromoTypeHelper.GetPromoType(item.PromoStylePtype, item.PromoStyleDiscount);
            }
            // OrderDetails always starts as an empty list here; nothing in this class fills it.
            data.OrderDetails = new List<PromoOrderDetail>();
            return data;
        }
        /// <summary>
        /// 获取匹配的促销规则数据集合
        /// </summary>
        /// <param name="queryParams">参数集合</param>
        /// <param name="ruleDt">匹配规则数据集合</param>
        /// <returns></returns>
        private DataTable GetMatchedPromoList(PromoListSelectorPageParam queryParams, DataTable ruleDt)
        {
            // The copy takes only the column names, so every column gets DataTable's default
            // string type and no keys or constraints of the source table carry over.
            DataTable detailDt = new DataTable();
            foreach (DataColumn col in ruleDt.Columns)
            {
                detailDt.Columns.Add(col.ColumnName);
            }
            for (int i = 0; i < ruleDt.Rows.Count; i++)
            {
                DataRow dr = ruleDt.Rows[i];
                // The promostyleptype and promostylediscount columns pick the rule type; a DBNull
                // in either of them, or in id, makes Convert throw an InvalidCastException and
                // aborts the whole list.
                PromoType type = PromoTypeHelper.GetPromoType(Convert.ToBoolean(dr["promostyleptype"]), Convert.ToInt32(dr["promostylediscount"]));
                PromoTypeDetailsPageParam pageParam = new PromoTypeDetailsPageParam();
                pageParam.ID = Convert.ToInt32(dr["id"]);
                // Every candidate is tested against the same bill totals and detail lists; only
                // the rule id changes from row to row.
                pageParam.TotalMoney = queryParams.TotalMoney;
                pageParam.TotalQty = queryParams.TotalQty;
                pageParam.BillDetail = queryParams.BillDetail;
                pageParam.BillValidateDetail = queryParams.BillValidateDetail;
                if (IsMatched(pageParam, type))
                {
                    DataRow tempDr = detailDt.NewRow();
                    foreach (DataColumn item in dr.Table.Columns)
                    {
                        tempDr[item.ColumnName] = dr[item.ColumnName];
                    }
                    detailDt.Rows.Add(tempDr);
                }
            }
            return detailDt;

        }

        /// <summary>
        /// A rule matches when GetPromoRule handles its type, returns a rule with details, and at
        /// least one detail has a non-empty Flag. The type controllers set Flag: the
        /// buy-over-discount one marks every tier within the order total, the buy-over-gift one
        /// only the rows of the highest tier reached.
        /// </summary>
        public bool IsMatched(PromoTypeDetailsPageParam param, PromoType type)
        {
            PromoTypesDto rule = GetPromoRule(param, type);
            if (rule == null)
            {
                return false;
            }
            List<PromoDetail> details = rule.Details;
            if (details == null || details.Count == 0)
            {
                return false;
            }
            bool flag = false;
            foreach (PromoDetail detail in details)
            {
                if (!string.IsNullOrEmpty(detail.Flag))
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }
        [WebMethod]
        public PromoTypesDto GetPromoRule(PromoTypeDetailsPageParam param, PromoType type)
        {
            // Each branch creates a fresh controller for the type and calls its GetPromoRuleData
            // with the given parameters; types not listed fall through to null, which IsMatched
            // treats as no match.
            switch (type)
            {
                case PromoType.BuyOverMinusTotal:
                    return new PromoTypeBuyOverMinusTotal().GetPromoRuleData(param);
                case PromoType.BuyOverHandselGif:
                    return new PromoTypeBuyOverHandselGif().GetPromoRuleData(param);
                case PromoType.BuyOverDiscount:
                    return new PromoTypeBuyOverDiscount().GetPromoRuleData(param);
                case PromoType.EnoughMinusTotal:
                    return new PromoTypeEnoughMinusTotal().GetPromoRuleData(param);
                case PromoType.EnoughDiscount:
                    return new PromoTypeEnoughDiscount().GetPromoRuleData(param);
                case PromoType.EnoughGift:
                    return new PromoTypeEnoughGift().GetPromoRuleData(param);
                case PromoType.EnoughSpecialPrice:
                    return new PromoTypeEnoughSpecialPrice().GetPromoRuleData(param);
                case PromoType.EnoughBindGoods:
                    return new PromoTypeEnoughBindGoods().GetPromoRuleData(param);
                case PromoType.GoodsNearOutDateDiscount:
                    return new PromoTypeGoodsNearOutDateDiscount().GetPromoRuleData(param);
                case PromoType.GoodsNearOutDateSpecialPrice:
                    return new PromoTypeGoodsNearOutDateSpecialPrice().GetPromoRuleData(param);
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// 获取选择促销单返回值集合
        /// </summary>
        /// <param name="rowData"></param>
        /// <returns></returns>
        [WebMethod]
        private static PromoListReturnParams GetPromoParams(PromoTypeDetail rowData)
        {
            // The type is derived from the row's two style fields with the same helper used in
            // GetPromoDetails.
            return new PromoListReturnParams
            {
                SelectorPromoIndexID = rowData.ID,
                SelectorPromoType = PromoTypeHelper.GetPromoType(rowData.PromoStylePtype, rowData.PromoStyleDiscount)
            };
        }
        /// <summary>
        /// 根据促销单ID查询商品ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public IList<Decimal> GetPromoPtype(string id)
        {
            IList<Decimal> pids = new List<Decimal>();
            // The recursive query starts from the goods in the rule's detail rows, reading a
            // detail PID of 0 as PID 1, then keeps adding Bas_PType rows whose ParId equals the
            // typeId of a row already found; only rows with sonnum 0 are returned, and DISTINCT
            // applies only to the starting rows.
            string sql = string.Format($@" with cte as
                                        (
                                        SELECT DISTINCT  p.PID,p.ParId,p.sonnum,p.typeId
                                        FROM Bas_PromoRule_PType_Detail pd
                                        INNER JOIN dbo.Bas_PType p ON p.PID = CASE pd.PID  WHEN 0 THEN 1 ELSE pd.pid END  WHERE pd.PromoRuleID=@id
                                        union all
                                        select a.PID,a.ParId,a.sonnum,a.typeid FROM Bas_PType a join cte b on a.ParId = b.typeId 
                                        )
                                        SELECT p.PID as PID FROM cte p  WHERE p.sonnum=0 ");
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // The id string is bound as @id rather than joined into the SQL text.
                param.Add("@id", id);
                pids = dbcontext.Query<Decimal>(sql, param, null, true, null, CommandType.Text).ToList();
            }
            return pids;
        }

        /// <summary>
        /// 检查该促销单是否是买就送的促销单,并判断购买数量是否为正整数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public bool CheckPositivePromoQty(string id)
        {
            IList<Decimal> qty = new List<Decimal>();
            string sql = string.Format($@" SELECT pd.buyqty as buyqty
                                                        FROM Bas_PromoRule_PType_Detail pd
                                                         WHERE pd.PromoRuleID=@id
                                                         ");
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@id", id);
                qty = dbcontext.Query<Decimal>(sql, param, null, true, null, CommandType.Text).ToList();
            }
            foreach (var item in qty)
            {
                // Casting to int drops the fraction, so a buy quantity of 2.5 is compared with 2
                // and fails while 3 passes; the first fractional value returns false and an empty
                // result returns true. A value outside the int range makes the cast throw an
                // OverflowException.
                if (item != Convert.ToDecimal((int)item))
                {
                    return false;
                }
            }
            return true;
        }

    }
}
