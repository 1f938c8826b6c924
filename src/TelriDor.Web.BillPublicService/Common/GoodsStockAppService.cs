/*
 * Looks up batch numbers for goods through the Web_QueryGoodsNumber stored procedure.
 * QueryGoodsNumber passes the request fields as parameters and reads back the procedure's return
 * code and message from output parameters. It returns either the matching rows or an empty list
 * that carries the error message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.Common {
    public class GoodsStockAppService : IGoodsStockAppService, ITransientDependency {
        private readonly IDbContextFactory factory;

        public GoodsStockAppService(IDbContextFactory factory) {
            this.factory = factory;
        }

        public ResultOutput<IList<GoodsNumberEntity>> QueryGoodsNumber(QueryGoodsNumberDto input) {
            var result = new ResultOutput<IList<GoodsNumberEntity>>();
            using (var db = factory.Create()) {
                var dbParams = new SqlDbParameters();
                dbParams.Add("@OperatorID", input.OperatorID);
                dbParams.Add("@KID", input.KID);
                dbParams.Add("@PID", input.PID);
                dbParams.Add("@Billtype", input.BillType);
                dbParams.Add("@cargoid", input.CargoID);
                dbParams.Add("@itemid", input.ItemID);
                // A null batch number or null dates are sent as empty strings rather than as null.
                dbParams.Add("@goodsNumber", input.GoodsNumber ?? "");
                dbParams.Add("@ProduceDate", input.ProduceDate ?? "");
                dbParams.Add("@ValidDate", input.ValidDate ?? "");
                dbParams.Add("@SID", input.SID);
                dbParams.AddOutParams("@intReturn", 0, DbType.Int32);
                dbParams.AddOutParams("@msg", "", DbType.String);

                var list = db.Query<GoodsNumberEntity>("Web_QueryGoodsNumber", dbParams, db.Transaction, true, null, CommandType.StoredProcedure);
                // The output values are read only after the Query call has run the procedure.
                int intReturn = dbParams.Get<int>("@intReturn");
                string msg = dbParams.Get<string>("@msg");
                // Any nonzero return code ends the method here with the procedure's message and an
                // empty list, so ResultData is never null.
                if (intReturn != 0) {
                    result.Code = intReturn == 0 ? "SUCCESS" : "ERROR";
                    result.Msg = msg;
                    result.ResultData = new List<GoodsNumberEntity>();
                    return result;
                }
                result.ResultData = list.ToList();
                var count = result.ResultData.Count();
                // On success the message holds the row count, for example "3" when three rows come
                // back.
                result.Success(count.ToString());

                return result;
            }
        }

    }

}
