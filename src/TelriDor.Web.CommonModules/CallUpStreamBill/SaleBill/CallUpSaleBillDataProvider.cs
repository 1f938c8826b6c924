/*
 * Builds the call-up data for a sale bill: one header row from Bill_SaleIndex and the detail rows
 * from the Gp_LoadUpBill_SaleBillDetail stored procedure. The header is read first because its
 * warehouse, bill type and ids drive the detail filter and the user-defined lookups. Every detail
 * row is then given its user-defined values, auxiliary units and partner product code and has its
 * ids cleared, and the header is returned holding the rows. The CALL___SALE_VCHTYPE name is how
 * CallUpStreamBillManager resolves it.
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

namespace TelriDor.Web.CommonModules.CallUpStreamBill.SaleBill
{
    [IocServiceNamed("CALL___SALE_VCHTYPE")]
    public class CallUpSaleBillDataProvider : CallUpStreamBaseBillDataProvider<CallUpSourceBillInput>, ICallUpStreamBillDataProvider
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
                                                FROM dbo.Bill_SaleIndex idx
                                                LEFT JOIN dbo.Bas_Employee e ON idx.EID=e.EID
                                                LEFT JOIN dbo.Bas_Department d ON idx.DID=d.DID
                                                LEFT JOIN dbo.Bas_BType  b ON b.BID=idx.BID
                                                LEFT JOIN dbo.Bas_BType  db ON db.BID=idx.DealBID
                                                LEFT JOIN dbo.Bas_Stock stock ON idx.koutid=stock.KID
                                                LEFT JOIN dbo.Ac_Currency cry ON cry.CID=idx.CID
                                                WHERE idx.BillType= @billtype AND idx.BillNumberId= @billnumberid     ";
        /// <summary>
        /// The manager supplies this argument by the parameter name input, so renaming it breaks
        /// resolution.
        /// </summary>
        public CallUpSaleBillDataProvider(CallUpSourceBillInput input) : base(input)
        {
        }
        /// <summary>
        /// 加载数据
        /// </summary>
        /// <returns></returns>
        public override ICallUpStreamDto Result()
        {
            // All queries here, including the product code lookup run for each row, share this
            // context, which is disposed when Result returns.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //获取表头
                var indexEntity = LoadUpIndex(dbContext) ?? new CallUpSaleBillIndexDto();
                //调取的数据源带的仓库以传参为主，其次才是取表头
                var kid = queryParams.KId > 0 ? queryParams.KId : indexEntity.KInId;
                //获取表体
                string ids = string.Join(",", queryParams.Ids);
                // The stored procedure gets the source bill type, the selected ids joined by
                // commas, the chosen warehouse, the session operator and the dealing unit; Ids 12
                // and 15 give @ids "12,15".
                var parameters = new SqlDbParameters();
                parameters.Add("@billtype", queryParams.SourceBillType);
                parameters.Add("@ids", ids);
                parameters.Add("@kid", kid);
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@DealBID", queryParams.DealBId);
                var bills = dbContext.Query<CallUpSaleBillDetailsDto>("Gp_LoadUpBill_SaleBillDetail", parameters, commandType: System.Data.CommandType.StoredProcedure).ToList();
                List<long> idList = new List<long>();
                bills.ForEach(item =>
                {
                    // Repeated product ids are skipped, so each product's units are queried once.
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
                    // TryGetValue replaces the new list; when the product has no auxiliary units,
                    // both CustomAssistantUnit fields stay as loaded.
                    if (assistant.TryGetValue(item.PID, out listAssistants))
                    {
                        item.CustomAssistantUnits = listAssistants;
                        // The display value comes from ConvertAssistant applied to the row's Qty
                        // and the units ordered by unit rate.
                        item.CustomAssistantUnit = listAssistants.ConvertAssistant(item.Qty);
                    }
                    //在这里清空id，因为要保存。但是保存的时候判定了有id就只作修改，这里一清，就认为是新的
                    item.BillNumberID = -1;
                    item.ID = 0;
                    // Each detail row costs one more query here, for the product code that the
                    // dealing unit uses for this product.
                    var pbusercodeSql = "select _id,pbusercode from dbo.Bas_PType_PBUsercode where bid = @bid and pid = @pid ";
                    SqlDbParameters queryPbusercodeParams = new SqlDbParameters();
                    queryPbusercodeParams.Add("@bid", queryParams.DealBId);
                    queryPbusercodeParams.Add("@pid", item.PID);
                    var queryPbusercode = dbContext.Select(pbusercodeSql, queryPbusercodeParams);
                    // The code and its id are set only on exactly one match; zero or several
                    // matches leave the row's loaded values in place.
                    if (queryPbusercode.Count == 1)
                    {
                        item.PBUsercode = queryPbusercode[0].GetValue<string>("pbusercode");
                        item.PBUsercodeID = queryPbusercode[0].GetValue<int>("_id");
                    }
                });
                // The rows travel back inside the header object, which may be the empty fallback.
                indexEntity.Details = bills;
                return indexEntity;
            }
        }

        /// <summary>
        /// 加載表頭數據
        /// </summary>
        /// <param name="dbContext"></param>
        private CallUpSaleBillIndexDto LoadUpIndex(IDbContext dbContext)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // The header key uses queryParams.BillType, whereas the details were read with
            // SourceBillType.
            parameters.Add("@billtype", queryParams.BillType);
            parameters.Add("@billnumberid", queryParams.BillNumberId);
            // No matching header row gives null here, which Result turns into an empty DTO, so the
            // warehouse falls back to 0 unless KId is set.
            return dbContext.Query<CallUpSaleBillIndexDto>(indexSql, parameters).FirstOrDefault();
        }
    }
}
