/*
 * Loads a bill through the domain service and returns it as a self-made receive bill. Header and
 * row user-defined fields are bound first. Each detail row also gets a workshop quantity from a
 * stock query. Finally the bill number and bill type are replaced. Source ids are placed on each
 * row only while its user-defined data is bound, then cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceive;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    public partial class SelfMadeReceiveAppService : BillBaseAppProvider, ISelfMadeReceiveAppService
    {
        #region Load method

        public SelfMadeReceiveBillIndex_LoadBillDto LoadDispatchBill(string billnumberID, string ProductDetailID)
        {
            using (var dbcontext = dbFactory.Create())
            {
                try
                {
                    DomainEntityContext dbContext = new DomainEntityContext(dbcontext);
                    // The domain service does the loading on a context that wraps the connection
                    // opened above; this method only adds data to the entity it returns.
                    var Entity = domainService.LoadDispatchBill(dbContext, billnumberID, ProductDetailID);

                    var userDefineProvider = new QueryBillUserDefineDataProvider();
                    QueryBillUserDefineDetailsDto co;
                    // An empty billnumberID skips header user-defined binding, but a null one
                    // passes this check and still runs it.
                    if (billnumberID != "")
                    {
                        QueryBillSelectorIndexDto model = new QueryBillSelectorIndexDto()
                        {
                            BillNumberId = Entity.BillNumberID,
                            BillType = Entity.BillType,
                            DId = Entity.DID,
                            EId = Entity.EID,
                        };
                        userDefineProvider.UserDefineIndexDataBind(model, Entity);
                    }

                    // One query object is reused for the detail and product lookups; only BillType
                    // and Ids change between them, and BillNumberId stays 0.
                    co = new QueryBillUserDefineDetailsDto();
                    co.BillNumberId = 0;
                    if (Entity.details.Count > 0)
                    {
                        co.BillType = BillType.SELFMADE_TASKBILL_VCHTYPE;
                        // Detail rows are matched by their task bill id, cast to int, under the
                        // fixed task-bill type rather than the loaded bill's type.
                        co.Ids = Entity.details.Select(x => (int)x.TaskBillID).ToList();
                        var getDetails = userDefineProvider.GetDetailsData(co);
                        Entity.details.ForEach(item =>
                        {
                            // While binding, the row takes its task bill's id and number so the
                            // binder can match it to the fetched data; 1 marks it as an inbound
                            // row.
                            item.InOrOut = 1;
                            item.ID = (int)item.TaskBillID;
                            item.BillNumberID = item.TaskBillNumberID;
                            userDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item, 1);
                            //重新赋值
                            item.ID = 0;
                            item.BillNumberID = -1;

                            // The stock lookup gets a one-element list built from this row's item,
                            // batch, dates and place ids, so only list[0] is read.
                            var dto = new PtypeStockDto()
                            {
                                ItemID = item.ItemID,
                                GoodsNumber = item.GoodsNumber,
                                ProduceDate = item.ProduceDate,
                                ValidDate = item.ValidDate,
                                WID = item.WID,
                                SID = item.SID,
                                PID = item.PID
                            };
                            var selProStock = new List<PtypeStockDto>();
                            selProStock.Add(dto);
                            var list = PublicAppService.MultGoodsWorkShopsQTY(selProStock);
                            if (list.Count > 0)
                            {
                                // If the first result's WorkShopQty is null, Value throws
                                // InvalidOperationException.
                                item.WorkShopQty = list[0].WorkShopQty.Value;
                            }
                        });
                    }
                    if (Entity.products.Count > 0)
                    {
                        // This must run before the type is overwritten below, because products are
                        // looked up under the type the bill was loaded with.
                        co.BillType = Entity.BillType;
                        co.Ids = Entity.products.Select(x => (int)x.FromBillID).ToList();
                        var getDetails = userDefineProvider.GetDetailsData(co);
                        Entity.products.ForEach(item =>
                        {
                            // Product rows use 0 (outbound) and their source bill id and number,
                            // then are cleared the same way as detail rows.
                            item.InOrOut = 0;
                            item.ID = (int)item.FromBillID;
                            item.BillNumberID = item.FromBillNumberID;
                            userDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                            //重新赋值
                            item.ID = 0;
                            item.BillNumberID = -1;
                        });
                    }
                    // Clearing the number and switching the type makes the caller receive the
                    // entity as a receive bill rather than as the bill that was loaded.
                    Entity.BillNumberID = -1;
                    Entity.BillType = BillType.SELFMADE_RECEIVEBILL_VCHTYPE;

                    return Entity;
                }
                catch (BillHandleResultException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        #endregion
    }
}
