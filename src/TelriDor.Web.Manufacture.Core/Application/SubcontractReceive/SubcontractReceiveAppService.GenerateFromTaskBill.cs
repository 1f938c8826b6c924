/*
 * Turns one audited subcontract task bill into a draft receive bill, and groups upstream transfer
 * rows into batches for generating receive bills. LoadSubcontractTaskBill validates the task bill
 * and copies its header, currency, supplier and user-defined fields. It loads the eligible product
 * and material rows through stored procedures and enriches products through FillInfo, which calls
 * Gp_GetReceivgeBillUpBillInfo. It then links each material to its product row, fills warehouse,
 * tax and subcontract cost data, and resets the row IDs so they save as new rows.
 * GetGenSubcontractReceiveBillOutputIookup sends the selected upstream rows as a table parameter
 * and groups the result by a string key built from the chosen scope.
 */
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks.Runtime.Session;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    public partial class SubcontractReceiveAppService : BillBaseAppProvider, ISubcontractReceiveAppService
    {
        #region *生单

        /// <summary>
        /// Rejects the task bill with an exception if it is missing, unaudited, stopped or fully
        /// received. Header identity and maker come from the caller's header, while department,
        /// employee, supplier, currency and explanation come from the task bill.
        /// </summary>
        private SubcontractReceiveBillIndex_LoadBillDto LoadSubcontractTaskBill(long billnumberID, BillHeaderDto header)
        {
            // 加载上游单据信息
            var input = new LoadBillInputDto
            {
                BillNumberID = billnumberID,
                BillType = TelriDor.Web.Models.BillType.SUBCONTRACT_TASKBILL_VCHTYPE
            };
            var outputEntity = IocManager.Resolve<ISubcontractTaskAppService>().LoadBill(input);
            // A BillNumberID of zero or less is treated as "not found", so the returned DTO is
            // checked rather than null.
            if (outputEntity.BillNumberID <= 0)
                throw new Exception("单据不存在，生单失败!");

            if (!outputEntity.IfAudit)
                throw new Exception("单据未审核，生单失败!");
            if (outputEntity.IsStop)
                throw new Exception("任务单已中止，生单失败!");
            if (outputEntity.IsReceive)
                throw new Exception("任务单已完工，生单失败!");

            var _outputEntity = new SubcontractReceiveBillIndex_LoadBillDto();
            _outputEntity.BillDate = header.BillDate;
            _outputEntity.BillType = header.BillType;
            _outputEntity.BillNumberID = header.BillNumberId;
            _outputEntity.Maker = header.Maker;
            _outputEntity.MakerName = header.MakerName;
            // The -888 import type and Draft flag mark the result as an unsaved draft built from
            // an upstream bill.
            _outputEntity.ImportType = -888;
            _outputEntity.Draft = true;
            _outputEntity.SID = header.SID;
            _outputEntity.SFullName = header.SFullName;

            _outputEntity.EID = outputEntity.EID;
            _outputEntity.EFullName = outputEntity.EFullName;

            _outputEntity.DID = outputEntity.DID;
            _outputEntity.DFullName = outputEntity.DFullName;

            _outputEntity.Explain = outputEntity.Explain;
            _outputEntity.IfGetLastMatr = 0;
            // InitLoadBillDto runs before the supplier and currency fields are set, so the
            // assignments below override anything it fills in for them.
            InitLoadBillDto(_outputEntity, false);

            // 完工验收单取供应商为:加工单位
            _outputEntity.DealBid = outputEntity.DealBID;
            // The processing unit fills both the deal-supplier pair and the ordinary supplier
            // pair, so either field set shows the same party.
            _outputEntity.DealBname = outputEntity.DealBName;
            _outputEntity.Bid = outputEntity.DealBID;
            _outputEntity.Bfullname = outputEntity.DealBName;

            // 币种信息
            _outputEntity.Cid = outputEntity.CID;
            _outputEntity.Rate = outputEntity.Rate;

            // 加载自定义项,(获取任务单的自定义项,设置给完工验收单)
            var queryBillDefineDataProvider = new QueryBillUserDefineDataProvider();

            // The key uses the task bill's own number, type, department and employee, so the
            // header user-defined values are copied from the task bill.
            var inputDto = new QueryBillSelectorIndexDto()
            {
                BillNumberId = outputEntity.BillNumberID,
                BillType = outputEntity.BillType,
                DId = outputEntity.DID,
                EId = outputEntity.EID
            };

            queryBillDefineDataProvider.UserDefineIndexDataBind(inputDto, _outputEntity);

            List<int> productIds = new List<int>(); //产品开单ID
            List<int> materialIds = new List<int>(); //材料开单ID

            //产品


            foreach(var item in outputEntity.Products)
            {
                // Only main products pass. PQType 1 and 2 rows, stopped rows and already received
                // rows are skipped, and so are the materials tied to them.
                if (item.PQType == 1 || item.PQType == 2) continue; //必须是主产品
                if (item.IsStop == true) continue; //已中止
                if (item.IsReceive == true) continue; //已收货
                productIds.Add(item.ID);
                // Materials are taken by the task bill's RelativeProductRowID, so each kept
                // product brings in all of its own material rows.
                materialIds.AddRange(outputEntity.Details.Where(a => a.RelativeProductRowID == item.RelativeProductRowID).Select(a => a.ID));
            }

            // If every product was filtered out, generation fails here before any database query.
            if (productIds.Count() <= 0)
            {
                throw new Exception("无可生成完工验收单数据，生单失败！");
            }
            // The IDs go to the stored procedures as comma-separated strings, for example products
            // 7 and 9 become "7,9".
            string _productIds = String.Join(",", productIds);

            //材料
            string _materialIds = String.Join(",", materialIds);


            string _outputEntityBillnumberIds = outputEntity.BillNumberID.ToString();

            using (var db = dbFactory.Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@BillnumberIds", _outputEntityBillnumberIds);
                dbParameters.Add("@DetailID", _materialIds);
                dbParameters.Add("@ProductDetailID", _productIds);

                //读取单据信息
                var products = db.Query<SubcontractReceiveBill_Product_LoadBillDto>("Gp_LoadUp_Product_SubcontractTaskBillDetail", dbParameters)
                    .ToList();

                // Runs before the products are attached, so plan and sales order references are
                // already on each row.
                FillInfo(db, products);


                _outputEntity.products = products;

                //材料
                var details = db.Query<SubcontractReceiveBill_Material_LoadBillDto>("Gp_LoadUp_Material_SubcontractTaskBillDetail", new { Ids = _materialIds }).ToList();
                _outputEntity.details = details;

            }

            #region 自定义项信息
            // BillNumberId 0 with an explicit ID list means detail user-defined values are looked
            // up by row ID rather than by whole bill.
            var queryBillUserDefineDetailsDto = new QueryBillUserDefineDetailsDto();

            List<long> taskDetailIds = new List<long>();//任务单明细行的Id
            queryBillUserDefineDetailsDto.BillNumberId = 0;
            queryBillUserDefineDetailsDto.BillType = outputEntity.BillType;
            if (_outputEntity.details.Count > 0)
            {
                foreach (var detail in _outputEntity.details)
                {
                    taskDetailIds.Add(detail.TaskBillID);

                }
            }
            if (taskDetailIds.Count() > 0)
            {
                // Product row IDs and material task-row IDs are merged into one list without
                // duplicates. This list is set only when at least one material row exists.
                queryBillUserDefineDetailsDto.Ids = productIds.Union(taskDetailIds.Select(a => Convert.ToInt32(a))).ToList();
            }

            var getDetails = queryBillDefineDataProvider.GetDetailsData(queryBillUserDefineDetailsDto);
            #endregion

            IList<StockDto> stocks = null;


            StockDto onlyStock = null;
            CargoStockDto onlyStockDefaultCargo = null;
            //查不到有按品种仓库的,就是无仓库
            if (_outputEntity.products.Where(a => a.KID > 0).Count() <= 0)
            {
                // The warehouse list is only queried when no product row carries its own warehouse
                // (KID > 0).
                stocks = PublicAppService.QueryStock();
            }

            //先判断：无默认仓库
            if (stocks != null && stocks.Count == 1)//一个仓库,有默认仓库
            {
                //设置表头仓库(取一个有仓库)
                onlyStock = stocks.FirstOrDefault();
                // A default warehouse applies only when exactly one warehouse exists, and its
                // default cargo location is fetched with it.
                onlyStockDefaultCargo = PublicAppService.GetDefaultCargo(onlyStock.Kid);
            }

            //产品
            int maxRowIndex = -1;
            // Maps each task product row ID to a new receive-bill row index. Materials later use
            // the same map to point at their product row.
            Dictionary<long, int> map = new Dictionary<long, int>();
            // Keeps the first product row seen for each task row ID. Later rows with the same ID
            // inherit its code, name, PID, subcontract type and tax.
            Dictionary<long, SubcontractReceiveBill_Product_LoadBillDto> map_task = new Dictionary<long, SubcontractReceiveBill_Product_LoadBillDto>();
            SubcontractReceiveBill_Product_LoadBillDto mainproduct = null;
            _outputEntity.products.ForEach((item) =>
            {
                item.InOrOut = 0;
                // ID and BillNumberID temporarily hold the task bill values so the user-defined
                // binder below sees the upstream row.
                item.ID = item.TaskBillID;
                item.BillNumberID = item.TaskBillNumberID;

                int relativeproductrowid;
                if (map.Keys.Contains(item.TaskBillID))
                {
                    relativeproductrowid = map[item.TaskBillID];
                }
                else
                {
                    // Indexes start at 0 and grow by one per distinct TaskBillID. For rows with
                    // TaskBillID 501, 501, 502 the row IDs are 0, 0, 1.
                    relativeproductrowid = ++maxRowIndex;
                    map.Add(item.TaskBillID, relativeproductrowid);
                }
                item.RelativeProductRowID = relativeproductrowid;

                //获取任务单数量
                if (map_task.Keys.Contains(item.TaskBillID))
                {
                    mainproduct = map_task[item.TaskBillID];
                }
                else
                {
                    // For the first row of a TaskBillID the row is its own main product, so the
                    // copies below leave it unchanged.
                    mainproduct = item;
                    map_task.Add(item.TaskBillID, mainproduct);
                }

                item.MainProductUsercode = mainproduct.UserCode;
                item.MainProductName = mainproduct.FullName;
                item.MainProductPID = mainproduct.PID;
                item.SubcontractType = mainproduct.SubcontractType;

                //税率 完工单
                item.Tax = mainproduct.Tax;

                // Rows without a warehouse get the single default warehouse and its default cargo.
                // When there are several warehouses, onlyStock stays null and rows keep KID 0.
                if (item.KID <= 0 && onlyStock != null)
                {
                    item.KID = onlyStock.Kid;
                    item.KFullName = onlyStock.Kfullname;
                    item.CargoId = onlyStockDefaultCargo.CargoID;
                    item.CargoFullName = onlyStockDefaultCargo.CargoFullName;
                }

                // The header inbound warehouse comes from the first product row that has a
                // warehouse after defaulting.
                if (item.KID > 0 && _outputEntity.KInId <= 0)
                {
                    _outputEntity.KInId = item.KID;
                    _outputEntity.KInFullName = item.KFullName;
                }

                // 填充自定义项
                queryBillDefineDataProvider.SetUserDefineDetailsDataBinder(getDetails, item, (short)UserDefineInOrOut.in_Detail);
                // Resetting after binding makes the rows save as new receive-bill rows instead of
                // updating the task bill rows.
                item.BillNumberID = -1;
                item.ID = 0;//转作单 ,新的单据
            });

            // 材料
            if (_outputEntity.details.Count > 0)
            {
                var ptypeBtypeDtos = new List<PtypeBtypeDto>();
                var ptypeStockDtos = new List<PtypeStockDto>();
                _outputEntity.details.ForEach((item) =>
                {
                    item.InOrOut = 1;
                    // TaskBillID is narrowed to int because the dictionary and the binder key
                    // materials by item.ID.
                    item.ID = (int)item.TaskBillID;
                    item.BillNumberID = item.TaskBillNumberID;

                    item.MaterialSource = "调单";
                    item.DealBid = _outputEntity.DealBid;
                    // Materials whose product row is not in the map keep their loaded
                    // RelativeProductRowID.
                    if (map.Keys.Contains(item.TaskProductDetailID))
                    {
                        item.RelativeProductRowID = map[item.TaskProductDetailID];
                    }

                    queryBillDefineDataProvider.SetUserDefineDetailsDataBinder(getDetails, item, (short)UserDefineInOrOut.OutIndex);

                    #region 委外成本加权

                    // One cost-price request per material, keyed by product and processing unit,
                    // is collected so prices are fetched in a single batch call.
                    var ptypeBtypeDto = new PtypeBtypeDto()
                    {
                        BID = item.DealBid,
                        PID = item.PID
                    };
                    ptypeBtypeDtos.Add(ptypeBtypeDto);

                    // __rowIndex carries the material's task row ID so each batch result can be
                    // matched back to its row.
                    var ptypeStockDto = new PtypeStockDto()
                    {
                        ItemID = item.ItemID,
                        GoodsNumber = item.GoodsNumber,
                        ProduceDate = item.ProduceDate,
                        ValidDate = item.ValidDate,
                        DealBID = item.DealBid,
                        SID = item.SID,
                        PID = item.PID,
                        __rowIndex = item.ID
                    };
                    ptypeStockDtos.Add(ptypeStockDto);

                    #endregion

                });

                #region 委外成本加权

                // Both lookups run once for all materials rather than once per row.
                var ptypeDict = PublicAppService.GetSubcontractCostPriceBatch(ptypeBtypeDtos);
                var ptypeStockDictTans = PublicAppService.MultGoodsSubcontractQty(ptypeStockDtos);
                // ToDictionary throws on duplicate keys, so each material row must have a distinct
                // ID here.
                var ptypeStockDict = ptypeStockDictTans.ToDictionary(key => key.__rowIndex, keydata => keydata);

                foreach (var item in _outputEntity.details)
                {
                    //委外数
                    PtypeStockDto sub;
                    // Rows with no matching quantity result keep their loaded SubcontractQty.
                    if (ptypeStockDict.TryGetValue(item.ID, out sub))
                    {
                        item.SubcontractQty = sub.SubcontractQty;
                    }

                    // The matching price row must agree on both pid and dealbid. Rows with no
                    // match keep their loaded CostPrice and CostTotal.
                    var sorth = ptypeDict
                        .Where(item2 => item2.GetValue<int>("pid", 0) == item.PID && item2.GetValue<int>("dealbid", 0) == item.DealBid)
                        .FirstOrDefault();

                    if (sorth != null)
                    {
                        item.CostPrice = sorth.GetValue<decimal>("subcontractcostprice", 0);
                        // The total is price times quantity passed through ToTotal. For example,
                        // price 2.5 and quantity 4 give 10 before ToTotal.
                        item.CostTotal = (item.CostPrice * item.Qty).ToTotal();
                    }

                    // Runs after the ID-keyed lookups above, because those need the task row ID.
                    item.ID = 0;//转作单 ,新的单据
                    item.BillNumberID = -1;
                }
                #endregion
            }


            // The comment names the task bill code, the first product's name and the maker.
            if (_outputEntity.products != null && _outputEntity.products.Count > 0)
            {
                //备注			
                _outputEntity.Comment = string.Format("由委外加工任务单【{0}】生成【{1}】完工验收单：{2}", outputEntity.BillCode, _outputEntity.products.FirstOrDefault().FullName, header.MakerName);
            }

            return _outputEntity;
        }

        /// <summary>
        /// Adds plan and sales order references to each product that has a task bill number,
        /// looking them up by the product's TaskBillID.
        /// </summary>
        private void FillInfo(IDbContext db, List<SubcontractReceiveBill_Product_LoadBillDto> products)
        {
            foreach (var item in products)
            {
                if (item.TaskBillNumberID <= 0) continue;

                var scheme = Gp_GetReceivgeBillUpBillInfo(db, item.TaskBillID.ToString());
                // A null result returns from the whole method, so this product and every later one
                // stay without references.
                if (scheme == null) return;
                item.PlanBillCode = scheme.GetValue<string>("planbillcode", "");
                item.SaleOrderBillcode = scheme.GetValue<string>("saleorderbillcode", "");
                item.SaleOrderBillnumberId = scheme.GetValue<int>("saleorderbillnumberid", 0);
                item.SaleOrderBillType = scheme.GetValue<int>("saleorderbilltype", 0);
                item.PlanBillnumberId = scheme.GetValue<int>("planbillnumberid", 0);
                item.PlanBillType = scheme.GetValue<int>("planbilltype", 0);
            }
        }


        #endregion

        #region *查单
        /// <summary>
        /// Returns the first row of the stored procedure result, or whatever SelectFirstRow yields
        /// when there are no rows. The parameter may hold one ID or a comma-separated list.
        /// </summary>
        private IHashObject Gp_GetReceivgeBillUpBillInfo(IDbContext db, string TaskBillnumberids)
        {
            return db.SelectFirstRow("[Gp_GetSubReceivgeBillUpBillInfo]", new { BillNumberIDs = TaskBillnumberids });
        }
        #endregion

        #region 下游单据

        /// <summary>
        /// 获取转换结果集
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private ILookup<string, GenSubcontractReceiveBill_Product_Output> GetGenSubcontractReceiveBillOutputIookup(GenSubcontractReceiveBillInput input)
        {
            // Each row's From and grouping fields are used below to decide which rows end up in
            // the same generated bill.
            IEnumerable<GenSubcontractReceiveBill_Product_Output> billList;
            using (var db = dbFactory.Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@OperatorId", SessionManager.EID);
                dbParameters.Add("@BillType", input.BillType);

                // These columns define the table-valued parameter the stored procedure reads.
                // Their order and names must match what it expects.
                string[] tb_colnames = new string[] {
                    "BillNumberId",// 上游单据内码
                    "ID",// 上游单据明细行ID
                    "FailType",//0未生单1已生单
                    "FailBillID",//已生单
                    "ShowOrder"};

                System.Data.DataTable tb_transleft = new System.Data.DataTable();

                foreach (var col in tb_colnames)
                {
                    tb_transleft.Columns.Add(col);
                }

                // rank records each detail's position in the input so the procedure can keep the
                // caller's order.
                int rank = 0;
                foreach (var detail in input.Details)
                {//转入参数
                    var dr = tb_transleft.NewRow();
                    dr["BillNumberId"] = detail.BillNumberID;
                    dr["ID"] = detail.ID;
                    dr["FailType"] = detail.FailType;
                    dr["FailBillID"] = detail.FailBillID;
                    // DataTable column lookup falls back to case-insensitive matching, so
                    // "showOrder" resolves to the ShowOrder column.
                    dr["showOrder"] = rank;
                    rank++;
                    tb_transleft.Rows.Add(dr);
                }
                // The whole detail set goes in as one table parameter, so the procedure runs once
                // for all selected rows.
                dbParameters.Add("@transferInfo", tb_transleft);
                billList = db.Query<GenSubcontractReceiveBill_Product_Output>("Web_Subcontract_Transfer_GenLoad", dbParameters, null, true, 1200, CommandType.StoredProcedure);
            }

            // GenType 0 groups rows per source bill and currency, so each upstream bill and
            // currency pair becomes one group.
            if (input.GenType == 0) // 按所有进行合并
            {
                // For example, source bill 100 of type 7 in currency 1 gives the key "100_7_1".
                return billList.ToLookup(s => $"{s.FromBillNumberID}_{s.FromBillType}_{s.CID}");
            }
            else
            {
                // Otherwise the group key uses only the fields named by GenScope, always in the
                // order dealbid, eid, did.
                var keys = GetGroupKey(input.GenScope);

                return billList
                    .ToLookup(s =>
                    {
                        // The list is sized from the number of scope keys; CID is appended after
                        // them.
                        List<int> list_data = new List<int>(keys.Length);
                        if (keys.Contains("dealbid"))
                            list_data.Add(s.DealBID);
                        if (keys.Contains("eid"))
                            list_data.Add(s.EID);
                        if (keys.Contains("did"))
                            list_data.Add(s.DID);
                        // Currency is always part of the key, so rows in different currencies
                        // never share a group. With only dealbid 12 and CID 1 the key is "12_1".
                        list_data.Add(s.CID);
                        return string.Join("_", list_data);
                    });
            }
        }

        #endregion
    }
}
