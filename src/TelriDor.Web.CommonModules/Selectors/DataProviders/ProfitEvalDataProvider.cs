/*
 * Fills in cost, profit and stock code fields on the sale detail lines held in ProfitEvalPageParam
 * and returns them as a DataTable. Query reads the chosen currency once. For each line it may
 * refresh BomType from the order bill, asks dbo.F_GetPtypeCost for a cost, converts that cost by
 * the currency rate and derives price and profit. ListToTable then turns the updated objects into
 * rows by reflection. The details are changed in place, so the caller's list holds these results
 * as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.Web.Config;
using System.Reflection;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class ProfitEvalDataProvider : MemoryDataProviderBase<ProfitEvalPageParam>
    {
        public ProfitEvalDataProvider(ProfitEvalPageParam argument) : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        { 
        }

        public override void SetQueryParams(ProfitEvalPageParam argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            int defaultRate = 100;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters currencyParameters = new SqlDbParameters();
                currencyParameters.Add("@cid", this.queryParams.Cid);
                var currency = db.SelectFirstRow("select * from Ac_Currency where CID=@cid", currencyParameters);
                //币种转换基准类型
                int basistype = currency.GetValue<int>("basistype");
                SqlDbParameters parameters = new SqlDbParameters();
                //这里的汇率并不是源币种的汇率
                var rate = currency.GetValue<decimal>("rate");
                foreach (var detail in this.queryParams.saledetailList)
                {
                    //销售出库
                    if (this.queryParams.IsSaleBill)
                    {
                        // Only on a sale bill with a positive order bill id is BomType replaced by
                        // the order bill's value before the cost is computed.
                        if (detail.OrderBillID != null && detail.OrderBillID > 0)
                        {
                            SqlDbParameters orderParameters = new SqlDbParameters();
                            orderParameters.Add("@id", detail.OrderBillID);
                            detail.BomType = db.QueryFirstOrDefault<int>("select BOMType from Bill_OrderBill where ID=@id ", orderParameters);
                        }
                    }
                    parameters.Add("@pid", detail.PID);
                    parameters.Add("@costtype", this.queryParams.CostType);
                    parameters.Add("@bomtype", detail.BomType);
                    parameters.Add("@kid", detail.KID);
                    parameters.Add("@goodscostprice", detail.GoodsCostPrice);
                    parameters.Add("@muid", detail.MUID);
                    parameters.Add("@mqty", detail.MQty);
                    parameters.Add("@orderbillid", detail.OrderBillID);
                    parameters.Add("@cid", this.queryParams.Cid);
                    var costPrice = db.QueryFirstOrDefault<decimal?>("select dbo.F_GetPtypeCost(@pid,@costtype,@bomtype,@kid,@goodscostprice,@muid,@mqty,@orderbillid,@cid)", parameters);
                    // With CostType 3 the function result is used as the line total. Otherwise it
                    // is a unit cost: cost 5 and MQty 4 give 20, and with rate 2 that becomes 10
                    // for basistype 0, or 40 otherwise.
                    if (this.queryParams.CostType == 3)
                    {
                        detail.NCostTotal = costPrice;
                    }
                    else
                    {
                        var nCostTotal = (costPrice * detail.MQty).ToTotalFormatting();
                        detail.NCostTotal = (basistype == 0 ? (nCostTotal / rate) : (nCostTotal * rate)).ToTotal();
                    }
                    // The unit cost is derived back from the converted total, so the example gives
                    // 10 / 4 = 2.5 before formatting.
                    detail.NCostPrice = (detail.NCostTotal / detail.MQty).ToPriceFormatting();
                    parameters.Add("@kid", detail.KID);
                    detail.Kusercode = db.QueryFirstOrDefault<string>("select UserCode from Bas_Stock where KID=@kid", parameters);
                    // Profit is only computed when NMPrice has a non-zero value. Discount total
                    // 30, cost 10 and fees 2 give 18, and a rate of 18 / 30 * 100 = 60 before
                    // ToPercentage. A zero discount total leaves ProfitRate unchanged.
                    if (detail.NMPrice != null && detail.NMPrice != default(decimal))
                    {
                        detail.NProfitTotal = detail.NDiscountTotal - detail.NCostTotal - detail.NTotalFee;
                        if (detail.NDiscountTotal != 0)
                        {
                            detail.ProfitRate = Convert.ToDecimal((detail.NProfitTotal / detail.NDiscountTotal) * defaultRate).ToPercentage();
                        }
                    }
                }
                return ListToTable(this.queryParams.saledetailList);
            }
        }

        /// <summary>
        /// Creates one column per SaleBillDetail property, lower-cased and typed by the underlying
        /// type of nullables. Rows are written using the original property names, which resolve
        /// through DataTable's case-insensitive column lookup. A null value leaves its cell as
        /// DBNull.
        /// </summary>
        public DataTable ListToTable(List<SaleBillDetail> list)
        {
            //创建表结构
            DataTable dt = new DataTable();
            PropertyInfo[] ps = typeof(SaleBillDetail).GetProperties();
            foreach (PropertyInfo p in ps)
            {
                System.Type type = p.PropertyType;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    type = type.GetGenericArguments()[0];
                }
                dt.Columns.Add(p.Name.ToLower(), type);
            }
            foreach (SaleBillDetail t in list)
            {
                DataRow dr = dt.NewRow();
                foreach (PropertyInfo p in ps)
                {
                    object obj = p.GetValue(t, null);//读取信息
                    if (obj != null)//如果信息不为空
                    {
                        dr[p.Name] = obj; //把信息写到表中
                    }
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }
    }
}
