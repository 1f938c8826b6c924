/*
 * Looks up product data for bill detail lines: the details shown after products are chosen,
 * product entry codes, and cost prices. Each method creates its own connection from the factory
 * and disposes of it before returning, so no connection is shared between calls. The details are
 * read from a stored procedure, then every auxiliary unit for the same product IDs is loaded in
 * one query and attached to the matching rows by PID. Cost prices come from a scalar database
 * function keyed by PID, KID and quantity, and a missing value is read as 0.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Service;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;



namespace TelriDor.Web.CoreModules.Application.Common
{
    /// <summary>
    /// 考虑到其他模块也可能用到的功能点放到这里
    /// </summary>
    public class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// Every method creates and disposes of its own connection through this factory.
        /// </summary>
        private IDbContextFactory _dbConnectionFacotry;
        /// <summary>
        /// 明细选择商品后带出的特有属性，批次价格，标准成本等，选择多个时传逗号隔开的商品ID
        /// </summary> 
        /// <returns>The get P type details after choose.</returns>
        /// <param name="inSearchPType">In search P type.</param>
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {

            using (var _dbConnect = _dbConnectionFacotry.Create())
            {

                // Builds a comma-joined ID string, for example PIDs 5 and 9 give "5,9". The
                // auxiliary-unit query below splits this same string on commas, so the separator
                // must stay a comma.
                string pidlist = String.Join(",", inSearchPType.PTypeList.Select(item => item.PID).ToList());

                var spParams = new SqlDbParameters();
                spParams.Add("@KID", inSearchPType.KID);
                spParams.Add("@BillType", inSearchPType.BillType);
                spParams.Add("@intOperatorID", SessionManager.EID);

                spParams.Add("@BID", inSearchPType.BID);
                spParams.Add("@PIDS", pidlist);
                spParams.Add("@UID", inSearchPType.MUID);
                // The same product list is also sent as a table parameter, alongside the ID
                // string.
                spParams.Add("@PTypeList", inSearchPType.PTypeList.ToDataTable());

                // The date is added only when it is set. It is sent as a date without a time;
                // otherwise the parameter is left out entirely.
                if (inSearchPType.StockQtyEndDate != null && inSearchPType.StockQtyEndDate != DateTime.MinValue)
                {
                    spParams.Add("@stockqtyenddate", inSearchPType.StockQtyEndDate.ToString("yyyy-MM-dd"));
                }



                var result = _dbConnect.Query<OutSearchPTypeDto>("Web_SearchPType_Details", spParams, null, true, null, CommandType.StoredProcedure).ToList();


                var spParams2 = new SqlDbParameters();
                spParams2.Add("@PIDS", pidlist);

                // Ordering by PID and then UnitRate means each product's filtered list below keeps
                // its units in ascending rate order.
                var assResult = _dbConnect.Query<Models.Bill.Assistant>(@"
                        SELECT AU.PID,AU.UID AS assistantuid,pu.FullName AS assistantunit ,AU.UnitRate AS assistantunitrate
                        FROM Bas_PType_AuxiliaryUnits AU
                        INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID
                        INNER JOIN dbo.f_split(@PIDS,',') A ON AU.PID=A.a
                        ORDER BY AU.PID,AU.UnitRate"
                        , spParams2, null, false).ToList();


                result.ForEach(item =>
                {
                    // Where never returns null, so every result row gets a list, which is empty
                    // when the product has no auxiliary units. This scans all units once per row.
                    var assQuery = assResult.Where(ass => ass.PID == item.PID);

                    if (assQuery != null)
                    {
                        item.CustomAssistantUnits = assQuery.ToList();
                    }

                });
                return result;
            }
        }

        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            var spParams = new SqlDbParameters();
            // The session operator ID is passed along with the typed code.
            spParams.Add("@OperatorID", SessionManager.EID);
            spParams.Add("@inputCode", inputCode);
            using (var _dbConnect = _dbConnectionFacotry.Create())
            {
                var result = _dbConnect.Query<PtypeCodeDto>("Web_GetPtypeEntryCode", spParams, null, true, null, CommandType.StoredProcedure).ToList();

                return result;

            }

        }
		
		
		        /// <summary>
        /// 取得商品成本，取不到时返回0
        /// </summary>  
        /// <returns>The cost price.</returns>
        /// <param name="PID">P.</param>
        /// <param name="KID">K.</param>
        /// <param name="Qty">Qty.</param>
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            using (var _dbConnect = _dbConnectionFacotry.Create())
            {
                dynamic costprice = _dbConnect.Query("SELECT dbo.F_GetCostingPrice(@pid,@kid,@qty) AS costprice", new
                {
                    pid = PID,
                    kid = KID,
                    qty = Qty
                }).FirstOrDefault();

                // A missing row and a NULL function result both become 0, so callers cannot tell a
                // missing cost from a real zero cost.
                if (costprice == null || costprice.costprice == null)
                {
                    return 0;
                }
                // Converts whatever numeric type the column comes back as.
                return Convert.ToDecimal(costprice.costprice);
            }

        }
						
		
		/// <summary>
        /// 批量取得商品的成本价格
        /// </summary>
        /// <returns>The get cost price.</returns>
        /// <param name="dtos">Dtos.</param>
        public List<OutBatchGetCostPriceDto> BatchGetCostPrice(List<BatchGetCostPriceDto> dtos)
		{
            var result = new List<OutBatchGetCostPriceDto>();


            using (var _dbConnect = _dbConnectionFacotry.Create())
            {

                // dtos must not be null. The output holds one entry per distinct PID/KID/Qty
                // triple, in first-seen order. For example, inputs (1,2,3), (1,2,3) and (1,2,4)
                // give two entries and two database calls.
                foreach (var item in dtos)
                {
                    //先检查有没有相同数据的
                    if (result.Any(a => a.PID == item.PID && a.KID == item.KID && a.Qty == item.Qty))
                    {
                        continue;
                    }

                    // Defaults to 0 on the same terms as GetCostPrice.
                    decimal costprice = 0;
                    dynamic _costprice = _dbConnect.Query("SELECT dbo.F_GetCostingPrice(@pid,@kid,@qty) AS costprice", new
                    {
                        pid = item.PID,
                        kid = item.KID,
                        qty = item.Qty
                    }).FirstOrDefault();

                    if (_costprice != null&& _costprice.costprice!=null)
                    {
                        costprice = Convert.ToDecimal(_costprice.costprice);
                    }




                    // The request keys are echoed back so callers can match each cost to its
                    // input.
                    result.Add(new OutBatchGetCostPriceDto
                    {
                        PID = item.PID,
                        KID = item.KID,
                        Qty = item.Qty,
                        CostPrice = costprice
                    });

                }

                return result;
            }

        }
    }
}
