/*
 * Builds the call-up data for a retail sale bill: the header from Bill_RetailIndex and the detail
 * rows from the Gp_LoadUpBill_RetailBillDetail stored procedure. Result loads the header first
 * because its warehouse, bill type and user-defined lookups feed the later steps. Each detail row
 * then gets its user-defined fields, auxiliary units and the dealing unit's product code, and has
 * its ids reset before the header is returned carrying the rows. CallUpStreamBillManager finds it
 * by the CALL___RETAILSALE_VCHTYPE name.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CommonModules.CallUpStreamBill.RetailBill
{
    [IocServiceNamed("CALL___RETAILSALE_VCHTYPE")]
    public class CallUpRetailBillDataProvider : CallUpStreamBaseBillDataProvider<CallUpSourceBillInput>, ICallUpStreamBillDataProvider
    {
        /// <summary>
        /// 表头sql
        /// </summary>
        private const string indexSql = @"
                                                SELECT	idx.DealBID
		                                                ,db.FullName AS dealbname
		                                                ,idx.bid
		                                                ,b.FullName AS bfullname
		                                                ,idx.koutid AS kinid
		                                                ,stock.FullName AS kinfullname
		                                                ,idx.BillType
		                                                ,idx.Rate
		                                                ,cry.FullName AS cfullname
                                                        ,idx.CID
                                                        ,idx.EID
                                                        ,e.FullName AS efullname
                                                        ,idx.DID
                                                        ,d.fullname AS dfullname
                                                        ,idx.billnumberid
                                                FROM dbo.Bill_RetailIndex idx
                                                LEFT JOIN dbo.Bas_Employee e ON idx.EID=e.EID
                                                LEFT JOIN dbo.Bas_Department d ON idx.DID=d.DID
                                                LEFT JOIN dbo.Bas_BType  b ON b.BID=idx.BID
                                                LEFT JOIN dbo.Bas_BType  db ON db.BID=idx.DealBID
                                                LEFT JOIN dbo.Bas_Stock stock ON idx.koutid=stock.KID
                                                LEFT JOIN dbo.Ac_Currency cry ON cry.CID=idx.CID
                                                WHERE idx.BillType= @billtype AND idx.BillNumberId= @billnumberid     ";
        /// <summary>
        /// The parameter has to stay named input, because the manager passes the argument to the
        /// container by that name.
        /// </summary>
        public CallUpRetailBillDataProvider(CallUpSourceBillInput input) : base(input)
        {
        }
        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        public override ICallUpStreamDto Result()
        {
            // One context serves every query of this call, including the per-row product code
            // lookups, and is disposed when Result returns.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //获取表头
                var indexEntity = LoadUpIndex(dbContext) ?? new CallUpRetailBillIndexDto();
                //调取的数据源带的仓库以传参为主，其次才是取表头
                var kid = queryParams.KId > 0 ? queryParams.KId : indexEntity.KInId;
                //获取表体
                string ids = string.Join(",", queryParams.Ids);
                // Details are filtered by source bill type, the comma-joined selected ids, the
                // chosen warehouse, the session operator and the dealing unit; Ids 3 and 7 give
                // @ids "3,7".
                var parameters = new SqlDbParameters();
                parameters.Add("@billtype", queryParams.SourceBillType);
                parameters.Add("@ids", ids);
                parameters.Add("@kid", kid);
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@DealBID", queryParams.DealBId);
                var bills = dbContext.Query<CallUpRetailBillDetailsDto>("Gp_LoadUpBill_RetailBillDetail", parameters, commandType: System.Data.CommandType.StoredProcedure).ToList();
                List<long> idList = new List<long>();
                bills.ForEach(item =>
                {
                    // Each product id is kept once, so the auxiliary unit query gets a list with
                    // no repeats.
                    idList.AddIfNotContains(item.PID);
                });
                //进行自定义字段的值赋值
                var provide = new QueryBillUserDefineDataProvider();
                //获取表头的自定义数据
                provide.UserDefineIndexDataBind(new QueryBillSelectorIndexDto { BId = indexEntity.BID, BillNumberId = indexEntity.BillNumberId, BillType = indexEntity.BillType, DealBId = indexEntity.DealBID, DId = indexEntity.DId, EId = indexEntity.EId, KId = indexEntity.KInId }, indexEntity);
                //用于保存赋值
                var getDetails = provide.GetDetailsData(new QueryBillUserDefineDetailsDto { BillNumberId = 0, BillType = indexEntity.BillType, Ids = queryParams.Ids });
                //取得辅助单位相关
                IDictionary<int, List<Assistant>> assistant = CallUpStreamBillHelper.GetPtypeAuxiliaryUnits(dbContext, idList);
                bills.ForEach(item =>
                {
                    //获取表体的自定义
                    SetUserDefineDetailsDataBinder(getDetails, item, item.OldBillNumberId, item.OldBillId);
                    List<Assistant> listAssistants = new List<Assistant>();
                    // A product with no auxiliary units leaves both CustomAssistantUnit fields as
                    // the stored procedure returned them.
                    if (assistant.TryGetValue(item.PID, out listAssistants))
                    {
                        item.CustomAssistantUnits = listAssistants;
                        // ConvertAssistant is given the row's Qty and the product's unit list,
                        // which is ordered by unit rate.
                        item.CustomAssistantUnit = listAssistants.ConvertAssistant(item.Qty);
                    }
                    //在这里清空id，因为要保存。但是保存的时候判定了有id就只作修改，这里一清，就认为是新的
                    item.BillNumberID = -1;
                    item.ID = 0;
                    // This runs one query per detail row, reading the code and id that the dealing
                    // unit uses for this product.
                    var pbusercodeSql = "select _id,pbusercode from dbo.Bas_PType_PBUsercode where bid = @bid and pid = @pid ";
                    SqlDbParameters queryPbusercodeParams = new SqlDbParameters();
                    queryPbusercodeParams.Add("@bid", queryParams.DealBId);
                    queryPbusercodeParams.Add("@pid", item.PID);
                    var queryPbusercode = dbContext.Select(pbusercodeSql, queryPbusercodeParams);
                    // Only a single match is copied; with no match or several matches the row
                    // keeps whatever the stored procedure returned.
                    if (queryPbusercode.Count == 1)
                    {
                        item.PBUsercode = queryPbusercode[0].GetValue<string>("pbusercode");
                        item.PBUsercodeID = queryPbusercode[0].GetValue<int>("_id");
                    }
                });
                // The header, even the empty fallback, carries the rows back as the
                // ICallUpStreamDto.
                indexEntity.Details = bills;
                return indexEntity;
            }
        }
        /// <summary>
        /// 加載表頭數據
        /// </summary>
        /// <param name="dbContext"></param>
        private CallUpRetailBillIndexDto LoadUpIndex(IDbContext dbContext)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // The header is looked up by queryParams.BillType, while the detail query uses
            // SourceBillType.
            parameters.Add("@billtype", queryParams.BillType);
            parameters.Add("@billnumberid", queryParams.BillNumberId);
            // When no header row matches this gives null, and Result swaps in an empty DTO, so
            // KInId 0 and the other zero ids reach the later queries.
            return dbContext.Query<CallUpRetailBillIndexDto>(indexSql, parameters).FirstOrDefault();
        }
    }
}
