/*
 * Prepares self-made production task bills for saving, loads them for editing or for conversion
 * from source bills, and imports new ones from Excel. Save-side helpers fill in and normalize the
 * incoming DTO in place: totals, bill type and SID on each row, rounded quantities, maker name and
 * a default comment. The Load methods get a header with product, detail and procedure-flow rows,
 * either from the domain service or from stored procedures. They then bind user-defined fields by
 * InOrOut (0 products, 1 details, 2 procedure flow) and fill AccountQty from a stock lookup keyed
 * by product row ID. ImportBill runs Save inside the caller's transaction, commits or rolls back,
 * and returns a ResultInfo instead of throwing on bill-handling errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using SqlSugar;
using System.Transactions;
using Galbenia.Web;
using TelriDor.Web.CommonModules;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    public partial class SelfMadeTaskAppService : BillBaseAppProvider, ISelfMadeTaskAppService
    {
        /// <summary>
        /// Normalizes the save DTO in place before it is stored: every product and detail row takes
        /// the header's bill type and SID, and its quantity fields are passed through ToQty.
        /// TotalQty is summed from Products only. If Products is null the method returns before
        /// TotalQty is touched, and the Details rows are left as they were.
        /// </summary>
        private void DetailsTask(SelfMadeTaskOrderIndex_SaveDto input)
        {
            if (input.Products == null)
            {
                return;
            }
            // Example: products with Qty 2 and 3.5 give TotalQty 5.5. CaculateMoney also writes
            // TotalQty, from Details, so whichever of the two runs last decides the stored value.
            decimal totalQty = 0;//更新总数量
            foreach (var item in input.Products)
            {

                totalQty += item.Qty;
                item.BillType = (int)input.BillType;
                item.SID = input.SID;
                item.FloatQty = item.FloatQty.ToQty();
                // Four decimals, midpoint away from zero: 1.23455 becomes 1.2346 and -1.23455
                // becomes -1.2346.
                item.TaskTime = Math.Round(item.TaskTime,4,MidpointRounding.AwayFromZero);//排单需要区分
            }
            // TotalQty is assigned before the Details null check, so a bill with products but no
            // details still gets its product total.
            input.TotalQty = totalQty;
            if (input.Details==null)
            {
                return;
            }

            foreach (var item in input.Details)
            {
                item.BillType = (int)input.BillType;//由于有区分任务单和排单，与上一层单据储存区分
                item.SID = input.SID;
                item.FloatQty = item.FloatQty.ToQty();
                item.Qty = item.Qty.ToQty();
                item.MQty = item.MQty.ToQty();
            }
        }
        /// <summary>
        /// Only a new bill (BillNumberID zero or negative) has its maker name looked up.
        /// FetchCheckeId fills makerName through the ref argument. An existing bill keeps whatever
        /// MakerName the DTO already carries.
        /// </summary>
        private void DealChecke(SelfMadeTaskOrderIndex_SaveDto input)
        {
            
            if (input.BillNumberID <= 0)
            {
                string makerName = string.Empty;  
                this.billAppUtils.FetchCheckeId(input.Maker, ref makerName);
                input.MakerName = makerName;
            }
        }
        #region 计数类
        /// <summary>
        /// 数量统计
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(SelfMadeTaskOrderIndex_SaveDto input)
        {
            // Details must be non-null here, since a foreach over null throws. An empty list sets
            // TotalQty to 0.
            var details = input.Details;
            decimal qtyCount = 0;

            foreach (var item in details)
            {
                qtyCount += item.Qty;             
            }
            input.TotalQty = qtyCount;
        }
        #endregion
        /// <summary>
        /// Picks the bill comment. A non-empty user comment always wins. If the comment is empty
        /// and userConfig.AutoCreateresume is on, text is built from the first product's FullName
        /// and EFullName; ImportType -989 is excluded from this. In every other case the result is
        /// empty. Example: first product "A" and EFullName "B" give "下达生产任务【A】等：B".
        /// </summary>
        private string AutoCreateComment(SelfMadeTaskOrderIndex_SaveDto dto)
        {
            var comment = dto.Comment;
            // A null product list is treated as empty, so goodName stays "" and the generated text
            // shows empty brackets.
            var products = dto.Products ?? new List<SelfMadeTaskBill_Product_SaveDto>();
            var goodName = "";
            if (products.Count>0)
            {
                goodName = products[0].FullName;
            }
            // ImportBill sets ImportType to -989, so imported bills never get a generated comment
            // and are stored with an empty one unless the import supplied its own.
            if (string.IsNullOrEmpty(comment) && userConfig.AutoCreateresume && dto.ImportType != -989)
            {
                return string.Format("下达生产任务【{0}】等：{1}", goodName, dto.EFullName);//下达生产任务【***】等：***
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Same precedence as AutoCreateComment but with the dispatch wording. It has no ImportType
        /// check, so the text is generated whenever the comment is empty and AutoCreateresume is
        /// on.
        /// </summary>
        private string AutoCreateDispatchComment(SelfMadeTaskOrderIndex_SaveDto dto)
        {
            var comment = dto.Comment;
            var products = dto.Products ?? new List<SelfMadeTaskBill_Product_SaveDto>();
            var goodName = "";
            if (products.Count > 0)
            {
                goodName = products[0].FullName;
            }
            if (string.IsNullOrEmpty(comment) && userConfig.AutoCreateresume)
            {
                return string.Format("【{0}】等生产派工：{1}", goodName, dto.EFullName);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Loads a source bill for conversion through domainService.LoadPlanBill. The transaction
        /// is committed right after that call, so the user-defined binding and stock lookup that
        /// follow run after the commit. Product rows come back with AccountQty filled and ID reset
        /// to 0.
        /// </summary>
        public SelfMadeTaskOrderIndex_LoadBillDto LoadPlanBill(long billNumberID,string DetailID, int IfGetLastMatr)
        {
            var outdto = new SelfMadeTaskOrderIndex_LoadBillDto();
            using (var context = dbFactory.Create())
            {
                context.BeginTransaction();
               
                try
                {

                    var domainContext = new DomainEntityContext<Bill_SelfMadeOrderIndex_Entity>(context);
                    outdto = domainService.LoadPlanBill(domainContext, billNumberID,DetailID,IfGetLastMatr);
                    //提交事务
                    context.Commit();
                    // The user-defined header fields are read with the PLAYBILL type constant and
                    // the given billNumberID, not with the returned bill's own type and number.
                    var qlFormat = new QueryBillUserDefineDataProvider();
                    //获取UserDefine.Bill_Lot_Index_UserDefine 数据
                    var query = new QueryBillSelectorIndexDto()
                    {
                        BId = 0,
                        BillNumberId = billNumberID,
                        BillType = BillType.SELFMADE_PLAYBILL_VCHTYPE,
                        DealBId = 0,
                        DId = outdto.DID,
                        EId = outdto.EID,
                        KId = 0
                    };
                    qlFormat.UserDefineIndexDataBind(query, outdto);
                    //获取UserDefine.Bill_Lot_Details_UserDefine 数据
                    if (outdto.Products.Count > 0)
                    {

                        // DetailID must be a comma-separated list of integers, for example "12,15"
                        // gives [12, 15]. An empty entry, as in "12,,15", or a non-numeric one
                        // makes Convert.ToInt32 throw, and a null DetailID throws at Split.
                        var query1 = new QueryBillUserDefineDetailsDto()
                        {
                            BillNumberId = billNumberID,
                            BillType = BillType.SELFMADE_PLAYBILL_VCHTYPE,
                            Ids = DetailID.Split(',').ToList().ConvertAll(x => Convert.ToInt32(x))
                        };
                        var getDetails = qlFormat.GetDetailsData(query1);
                        if (outdto.Products.Count > 0)
                        {
                            outdto.Products.ForEach(item =>
                            {
                                item.InOrOut = 0;
                                // Each product's user-defined row is found through the source bill
                                // it came from: the row Id must equal FromBillID, with the same
                                // bill type, the same bill number and InOrOut 0. The first match
                                // is used.
                                qlFormat.SetUserDefineDetailsDataBinder(getDetails, item, 0, (userDefineItems, entity) =>
                                {
                                    return userDefineItems.Where(findItems => findItems.Id == entity.FromBillID && findItems.BillType == entity.FromBillType && findItems.BillNumberId == entity.FromBillNumberID && findItems.InOrOut == 0).FirstOrDefault();
                                });
                            });
                            // This call may overwrite product IDs of 0 with row positions so they
                            // can serve as dictionary keys. The loop below reads AccountQty by
                            // that ID before setting it back to 0.
                            var product_stockData = MultGoodsStocksQTYAndVirtualStockQty(outdto);
                            outdto.Products.ForEach(item =>
                            {
                                item.InOrOut = 0;
								PtypeStockDto keydata;
								if (product_stockData.TryGetValue(item.ID, out keydata))
								{
									item.AccountQty = keydata.AccountQTY;
								}
								item.ID = 0;//移库中指定物品刷新可用库存，要把源单的物品ID置为0避免将其列入排除物品
							});

                        }
                    }
                    return outdto;
                }
                catch (BillHandleResultException ex)
                {
                    context.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    context.Rollback();
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Loads a task bill through domainService.LoadTaskBill, committing right after that call.
        /// It binds only the header user-defined fields, and only when the returned bill has a
        /// positive BillNumberID, so a new or empty result is returned unbound. Unlike the plan and
        /// order loads, it does not bind detail user-defined fields or look up stock.
        /// </summary>
        public SelfMadeTaskOrderIndex_LoadBillDto LoadTaskBill(long billNumberID, string DetailID, bool IfGetLastMatr)
        {
            var outdto = new SelfMadeTaskOrderIndex_LoadBillDto();
            using (var context = dbFactory.Create())
            {
                context.BeginTransaction();
                try
                {

                    var domainContext = new DomainEntityContext<Bill_SelfMadeOrderIndex_Entity>(context);
                    outdto = domainService.LoadTaskBill(domainContext, billNumberID, DetailID, IfGetLastMatr);
                    //提交事务
                    context.Commit();
                    var qlFormat = new QueryBillUserDefineDataProvider();
                    //获取UserDefine.Bill_Lot_Index_UserDefine 数据
                    var query = new QueryBillSelectorIndexDto()
                    {
                        BillNumberId = outdto.BillNumberID,
                        BillType = outdto.BillType,
                        DId = outdto.DID,
                        EId = outdto.EID
                    };
                    if (query.BillNumberId > 0)
                    {
                        qlFormat.UserDefineIndexDataBind(query, outdto);
                    }
                    return outdto;
                }
                catch (BillHandleResultException ex)
                {
                    context.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    context.Rollback();
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Does the same as LoadPlanBill but loads through domainService.LoadOrderBill and queries
        /// user-defined data with the TASKBILL type constant. The DetailID parsing rules and the
        /// reset of product IDs to 0 apply here too.
        /// </summary>
        public SelfMadeTaskOrderIndex_LoadBillDto LoadOrderBill(long billNumberID, string DetailID, int IfGetLastMatr)
        {
            var outdto = new SelfMadeTaskOrderIndex_LoadBillDto();
            using (var context = dbFactory.Create())
            {
                context.BeginTransaction();

                try
                {

                    var domainContext = new DomainEntityContext<Bill_SelfMadeOrderIndex_Entity>(context);
                    outdto = domainService.LoadOrderBill(domainContext, billNumberID, DetailID, IfGetLastMatr);
                    //提交事务
                    context.Commit();
                    var qlFormat = new QueryBillUserDefineDataProvider();
                    //获取UserDefine.Bill_Lot_Index_UserDefine 数据
                    var query = new QueryBillSelectorIndexDto()
                    {
                        BId = 0,
                        BillNumberId = billNumberID,
                        BillType = BillType.SELFMADE_TASKBILL_VCHTYPE,
                        DealBId = 0,
                        DId = outdto.DID,
                        EId = outdto.EID,
                        KId = 0
                    };
                    qlFormat.UserDefineIndexDataBind(query, outdto);
                    //获取UserDefine.Bill_Lot_Details_UserDefine 数据
                    if (outdto.Products.Count > 0)
                    {

                        var query1 = new QueryBillUserDefineDetailsDto()
                        {
                            BillNumberId = billNumberID,
                            BillType = BillType.SELFMADE_TASKBILL_VCHTYPE,
                            Ids = DetailID.Split(',').ToList().ConvertAll(x => Convert.ToInt32(x))
                        };
                        var getDetails = qlFormat.GetDetailsData(query1);
                        if (outdto.Products.Count > 0)
                        {
                            outdto.Products.ForEach(item =>
                            {
                                item.InOrOut = 0;
                                qlFormat.SetUserDefineDetailsDataBinder(getDetails, item, 0, (userDefineItems, entity) =>
                                {
                                    return userDefineItems.Where(findItems => findItems.Id == entity.FromBillID && findItems.BillType == entity.FromBillType && findItems.BillNumberId == entity.FromBillNumberID && findItems.InOrOut == 0).FirstOrDefault();
                                });
                            });
                            var product_stockData = MultGoodsStocksQTYAndVirtualStockQty(outdto);
                            outdto.Products.ForEach(item =>
                            {
                                item.InOrOut = 0;
								PtypeStockDto keydata;
								if (product_stockData.TryGetValue(item.ID, out keydata))
								{
									item.AccountQty = keydata.AccountQTY;
								}
								item.ID = 0;//移库中指定物品刷新可用库存，要把源单的物品ID置为0避免将其列入排除物品
							});

                        }
                    }
                    return outdto;
                }
                catch (BillHandleResultException ex)
                {
                    context.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    context.Rollback();
                    throw ex;
                }
            }
        }
        /// <summary>
        /// 计算多物品库存和虚拟库存数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SelfMadeTaskOrderIndex_LoadBillDto dto)
		{
			if (dto == null)
			{
				// A null DTO or an empty or null product list gives an empty dictionary, so
				// callers simply find no stock entries.
				return new Dictionary<int, PtypeStockDto>();
			}
			var outdto = dto.Products;
			if (outdto == null || outdto.Count <= 0)
			{
				return new Dictionary<int, PtypeStockDto>();
			}
			List<PtypeStockDto> plist = new List<PtypeStockDto>();
			int id = 0;
			outdto.ForEach(item =>
			{
				var detailsItem = new PtypeStockDto();
				if (item.ID == 0)
				{
					item.ID = id;
				}
				id++;
				detailsItem.__rowIndex = item.ID;
				detailsItem.PID = item.PID;
				detailsItem.BillType = dto.BillType;
				detailsItem.SID = dto.SID;
				// The request carries no warehouse, cargo or date restriction. Both the base unit
				// and MUID are set to the product's UID, and each row is flagged as a product.
				detailsItem.KID = 0;
				detailsItem.ItemID = item.ItemID;
				detailsItem.ProduceDate = "";
				detailsItem.ValidDate = "";
				detailsItem.CargoID = 0;
				detailsItem.GoodsNumber = item.GoodsNumber;
				detailsItem.BaseUnitID = item.UID;
				detailsItem.MUID = item.UID;
				detailsItem.IsProduct = true;
				plist.Add(detailsItem);
			});
			return appService.MultGoodsAllStocksQTYAndVirtualAllStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
		}
		/// <summary>
		/// Reads a saved bill straight from four stored procedures keyed by BillNumberID and
		/// BillType, without opening a transaction. It then binds header and row user-defined
		/// fields and fills product AccountQty. Unlike the conversion loads, product IDs assigned
		/// during the stock lookup are not reset here.
		/// </summary>
		public SelfMadeTaskOrderIndex_LoadBillDto LoadBill(LoadBillInputDto obj)
        {
            var outdto = new SelfMadeTaskOrderIndex_LoadBillDto();

            using (var db = dbFactory.Create())
            {
                var data = db.Query<SelfMadeTaskOrderIndex_LoadBillDto>("[Web_SelfMadeOrderIndexQuery]", new { BillNumberID = obj.BillNumberID, BillType = (int)obj.BillType }, null, true, null, System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (data == null)
                {
                    // A missing header stops the load before the row queries run.
                    throw new FatalException("单据不存在！");
                }
                var getDetails = db.Query<SelfMadeTaskBill_LoadBillDto>("[Web_SelfMadeTaskDetailsQuery]", new { BillNumberID = obj.BillNumberID, BillType = (int)obj.BillType }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                var getProductDetails = db.Query<SelfMadeTaskBill_Product_LoadBillDto>("[Web_SelfMadeTaskProductsQuery]", new { BillNumberID = obj.BillNumberID, BillType = (int)obj.BillType }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                var getProcedure = db.Query<SelfMadeTaskBill_ProcedureFlow_LoadBillDto>("[Web_SelfMadeTaskProcedureFlowQuery]", new { BillNumberID = obj.BillNumberID, BillType = (int)obj.BillType }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                data.Details = getDetails;
                data.Products = getProductDetails;
                data.Procedure = getProcedure;
                data.GridType = userConfig.Gridtype;//表格头
                var qlFormat = new QueryBillUserDefineDataProvider();
                //获取UserDefine.Bill_Lot_Index_UserDefine 数据
                var query = new QueryBillSelectorIndexDto() {
                    BId = 0,
                     BillNumberId = data.BillNumberID,
                      BillType = data.BillType,
                       DealBId = 0,
                        DId = data.DID,
                         EId = data.EID,
                          KId = 0
                };
                qlFormat.UserDefineIndexDataBind(query, data);
                var query1 = new QueryBillUserDefineDetailsDto()
                {
                    BillNumberId = data.BillNumberID,
                    BillType = data.BillType,
                };
                // Product and detail rows share one user-defined lookup and are told apart by
                // InOrOut 0 or 1. Procedure-flow rows use the table named in the second call, with
                // InOrOut 2.
                var getDetailsUserDef = qlFormat.GetDetailsData(query1);
                var getOtherUserDef = qlFormat.GetDetailsData(query1, "Bill_SelfMadeTaskBill_ProcedureFlow_UserDefine");
                if (data.Products.Count > 0)
                {
                    #region 补充信息
                    // This lookup runs before the product loop, so the loop's item.ID values match
                    // the keys in stockData, including IDs just assigned from row positions.
                    var stockData = MultGoodsStocksQTYAndVirtualStockQty(data);
                    data.Products.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        qlFormat.SetUserDefineDetailsDataBinder<SelfMadeTaskBill_Product_LoadBillDto>(getDetailsUserDef, item, 0);
						PtypeStockDto keydata;
						if (stockData.TryGetValue(item.ID, out keydata))
						{
							item.AccountQty = keydata.AccountQTY;
						}
					});
                    #endregion
                }
                if (data.Details.Count > 0)
                {
                    data.Details.ForEach(item =>
                    {
                        item.InOrOut = 1;
                        qlFormat.SetUserDefineDetailsDataBinder(getDetailsUserDef, item, 1);
                    });
                }
                if (data.Procedure.Count > 0)
                {
                    data.Procedure.ForEach(item =>
                    {
                        item.InOrOut = 2;
                        qlFormat.SetUserDefineDetailsDataBinder(getOtherUserDef, item, 2);
                    });
                }
                return data;
            }
        }


        #region Excel导入新增相关内容
        /// <summary>
        /// 从Excel来源导入新增单据操作
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResultInfo ImportBill(IDbContext dbContext, SelfMadeTaskOrderIndex_SaveDto entity)
        {
            ResultInfo outputdto = new ResultInfo();
            // The context is stored on the IDbContext member before Save runs.
            IDbContext = dbContext;
            //开启事务
            if (!dbContext.HasBeginTransaction())
            {
                dbContext.BeginTransaction();
            }
            if (entity == null)
            {
                // The null check comes after the transaction may already have been started on
                // dbContext.
                throw new NullReferenceException("entity");
            }
            try
            {
                // -989 marks the save as an import; AutoCreateComment checks this value to skip
                // comment generation.
                entity.ImportType = -989;//导入类型参数+ 新增
                BillResultOutput rsobj = this.Save(entity); //调用保存方法

                string msg = "";
                // msg stays empty when Save returns WithOk; otherwise it carries the failure text
                // into outputdto.Success below.
                if (rsobj.Result.Type != MsgType.WithOk)
                {
                    msg = "新增单据失败！";
                }
                //记录审核流水
                base.RecordBillOperationLog(rsobj.Result.BillNumberid, (int)entity.BillType, entity.BillCode, entity.BillDate, 0, 0,
                    entity.EID, entity.DID, 0, TelriDor.Web.Logger.BillOperationLog.BillOperationType.BillImport, true);
                // Success is called whether or not msg is empty, so callers tell the outcome apart
                // by the message text.
                outputdto.Success(msg);
                //判断是否有事物开启，如果有就提交
                if (dbContext.HasBeginTransaction())
                {
                    dbContext.Commit();
                }
                return outputdto;
            }
            catch (BillHandleResultException ex)
            {
                // When the save asks whether a new bill number should be generated automatically,
                // that prompt is replaced with a plain duplicate-number import failure, since an
                // import has no user to answer it. Any other message is returned unchanged.
                string message = ex.HandleResult.Message;
                //提交非法且为自动单据编号重复事物回用，退出当前方法
                if (message.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    message = "单据编号重复，导入失败！";
                }
                //判断是否有事物开启，如果有就回滚
                if (dbContext.HasBeginTransaction())
                {
                    dbContext.Rollback();
                }
                outputdto.Error(message);
                return outputdto;
            }
        }
        #endregion
    }
}
