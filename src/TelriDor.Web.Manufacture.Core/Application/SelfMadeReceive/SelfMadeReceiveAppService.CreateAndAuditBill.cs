/*
 * Builds, saves, audits and pre-fills self-made receive bills. CreateBill measures and totals a
 * draft, then hands it to the base save. AuditBill passes the receive bill, reloads it to find its
 * task bill, and through TaskAuditBill adds the received quantity and package totals onto that
 * task bill. The two LoadBill methods fill a new bill from a dispatch bill or a task bill,
 * regenerate its product and material rows, default the warehouse when only one exists, and
 * register quantity trace relations in HandleMaterialAndProductQty. The Gen methods turn chosen
 * task bills into product and material rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using System.Data.SqlClient;
using System.Data;
using Galbenia;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.Common.Dto;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    /// <summary>
    /// 自制入库单
    /// </summary>
    [IocServiceNamed("SELFMADE_RECEIVEBILL_VCHTYPE")]
    public partial class SelfMadeReceiveAppService : BillBaseAppProvider, ISelfMadeReceiveAppService, ISaveBillAppProvider<SelfMadeReceiveBillIndex_SaveDto>, INewBillAppProvider<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>, IAuditBillAppProvider<SelfMadeReceiveBillIndex_SaveDto>, IPassBillAppProvider
    {
        #region 构造函数
        /// <summary>
        /// Shared by all instances and built once in the static constructor. It maps a save dto to
        /// audit reason parameters, with ProductTotalQty as the sum of Products.Qty and
        /// MaterialTotalQty as the sum of Details.Qty; for example, products of 2 and 3 give 5.
        /// </summary>
        public static IMapper _mapper;
        static SelfMadeReceiveAppService()
        {
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SelfMadeReceiveBillIndex_SaveDto, AuditingReasonParams>()
                    .ForMember(a => a.ProductTotalQty, b => b.MapFrom(src => src.Products.Sum(c => c.Qty)))
                    .ForMember(a => a.MaterialTotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)));
                // Material save rows map to audit reason detail rows by AutoMapper's member-name
                // matching alone.
                configExpression.CreateMap<SelfMadeReceiveBill_Material_SaveDto, AuditingReasonDetailsParams>();
            });
            _mapper = config.CreateMapper();
        }

        public SelfMadeReceiveAppService()
        {
        }
        #endregion

        #region 配置基类
        /// <summary>
        /// 获取序列化Model对象类型
        /// </summary>
        /// <returns></returns>
        protected override IBillObjectMapper GetBillObjectMapper(Guid guid)
        {
            // Wraps the save dto passed in by the base class in SelfMadeReceiveBillSaveObject,
            // which reports the self-made receive bill type, and returns that object as the
            // mapper.
            using (SaveBillObjectDisposable disposable = GetBillObject(guid, s => new SelfMadeReceiveBillSaveObject(s as SelfMadeReceiveBillIndex_SaveDto)))
            {
                return disposable.BillObject as IBillObjectMapper;
            }
        }
        #endregion

        #region 保存单据
       
        /// <summary>
        /// 保存单据 状态：草稿
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task CreateBill(CreateBillInput input)
        {
            // DataSource must be a SelfMadeReceiveBillIndex_SaveDto; any other type makes dto
            // null, and the MeasureType read then throws.
            var dto = input.DataSource as SelfMadeReceiveBillIndex_SaveDto;
            // 生成计量
            var stockService = IocManager.Instance.Resolve<IBillCommonStockAppService>();
            // Double-unit measure fields are generated for product and material rows only when the
            // bill uses double measurement; otherwise rows keep the quantities they came with.
            if (dto.MeasureType == (int)MeasureType.Double)
            {
                await stockService.ProductMeasure<SelfMadeReceiveBill_Product_SaveDto>(dto, dto.Products);
                await stockService.MaterialMeasure<SelfMadeReceiveBill_Material_SaveDto>(dto, dto.Details);
            }

            // ProductTotalAmount and AllAmount are summed from Products.Total, and
            // TotalMaterialAmount from Details.Total.
            dto.ProductTotalAmount = dto.Products.Sum(a => a.Total);
            dto.TotalMaterialAmount = dto.Details.Sum(a => a.Total);

            dto.AllAmount = dto.Products.Sum(a => a.Total);
            // 单据审核理由参数转换
            var auditReasonParams = AuditingReasonExtend.AuditingReasonParamProvider<SelfMadeReceiveBillIndex_SaveDto, SelfMadeReceiveBill_Material_SaveDto>(dto);

            // Audit reasons are parsed after the totals are set and before the save, so the
            // parsing sees the new totals.
            IocManager.Instance.Resolve<IAuditReasonProvider>().AuditReasonParse(auditReasonParams);

            // The source GUID is cleared, so the draft is saved without a link to any source bill.
            input.FromGuid = Guid.Empty;
            await base.CreateBill(new CreateBillInput
            {
                DataSource = dto,
                FromGuid = input.FromGuid
            });


        }

        /// <summary>
        /// 下推前检查
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task<string> BeforeAuditing(CreateBillInput input)
        {
            var bill = input.DataSource as SelfMadeReceiveBillIndex_SaveDto;
            // Loads the stored version of the same bill by its ID to compare against the
            // quantities now being pushed.
            var oldbill = await this.GetBillByBillNumberId<SelfMadeReceiveBillIndex_LoadBillDto>(bill.ID);

            // Only summed product quantities are compared. For example, a new total of 10 against
            // a stored 8 returns the message, while 8 against 8 returns an empty string, meaning
            // no warning.
            if (bill.Products.Sum(a => a.Qty) > oldbill.products.Sum(a => a.Qty))
            {
                return "下推数量大于单据数量";
            }
            return "";
        }

        /// <summary>
        /// 审核下推数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task AuditBill(AuditBillInput input)
        {
            var dto = input.DataSource as SelfMadeReceiveBillIndex_SaveDto;
            // The receive bill is passed first. The stored copy is then reloaded because it
            // carries TaskBillNumberID, the task bill to update.
            IocManager.Instance.Resolve<IPassBillProvider>().Pass(dto.Guid, dto);
            var task = await this.GetBillByBillNumberId<SelfMadeReceiveBillIndex_LoadBillDto>(dto.ID);
            var taskloaddto = new LoadBillInputDto
            {
                BillNumberID = task.TaskBillNumberID,
                BillType = BillType.SELFMADE_TASKBILL_VCHTYPE
            };
            var taskAuditDto = new SelfMadeReceiveBillTask_SaveDto();
            taskAuditDto.Details = new List<SelfMadeReceiveBillTaskProduct_SaveDto>();
            // Only the first product row is pushed back: its relative row ID comes from the stored
            // bill and its quantity from the incoming dto.
            taskAuditDto.Details.Add(new SelfMadeReceiveBillTaskProduct_SaveDto { RelativeProductRowID = task.products[0].RelativeProductRowID, Qty = dto.Products[0].Qty.ToDecimal() });
            IocManager.Instance.Resolve<ISelfMadeReceiveAppService>().TaskAuditBill(taskAuditDto, taskloaddto);
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual void TaskAuditBill(SelfMadeReceiveBillTask_SaveDto input, LoadBillInputDto loaddto)
        {
            // PassBillBatch loads the task bill described by loaddto and hands it to this
            // callback; the bill the callback returns carries the accumulated pass quantities.
            this.PassBillBatch(loaddto, async output =>
            {
                var bill = output as SelfMadeTaskBill_LoadBillDto;


                foreach (var audit in input.Details)
                {
                    //单据转换明细表审核下推辅助信息
                    bill.Products.Where(a => a.RelativeProductRowID == audit.RelativeProductRowID).ForEach((a) =>
                    {
                        decimal qty = audit.Qty;
                        a.PassQty += qty;
                        a.PassStockQty += qty;
                    });

                    // Package records of the task bill are matched by ProductRowID. When a package
                    // detail has no matching record, one is built from that detail and inserted
                    // before its totals are added.
                    var poPackages = await GetOrCreateList<SelfMadeTaskOrderBillPackage>(bill.ID);
                    //源单下推入库单包装辅助信息
                    foreach (var detail in bill.PackageDetails)
                    {
                        var item = poPackages.FirstOrDefault(t => t.ProductRowID == detail.ProductRowID);
                        if (item == null)
                        {
                            item = new SelfMadeTaskOrderBillPackage();
                            item.PurchaseBillNumberID = bill.ID;
                            item.ProductRowID = detail.ProductRowID;
                            item.ProductID = detail.ProductID;
                            item.PackageBarcode = detail.PackageBarcode;
                            item.Ifdefault = detail.Ifdefault;
                            await this.InsertPackageInfo(item);
                            // Added to the list so later details with the same ProductRowID reuse
                            // it instead of inserting again.
                            poPackages.Add(item);
                        }

                        // Null pass quantities count as zero; for example, null plus 5 gives 5.
                        item.PassQty = (item.PassQty ?? decimal.Zero) + detail.PassQty;
                        item.PassStockQty = (item.PassStockQty ?? decimal.Zero) + detail.PassStockQty;
                        item.PassBaseQty = (item.PassBaseQty ?? decimal.Zero) + detail.PassBaseQty;
                        item.PassBaseStockQty = (item.PassBaseStockQty ?? decimal.Zero) + detail.PassBaseStockQty;
                    }
                }
                return bill;
            });
        }

        /// <summary>
        /// 保存单据 头 明细 表更新
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task UpdateAuditBill(AuditBillInput input)
        {
            var billUserService = IocManager.Instance.Resolve<IBillUserDefineAppService>();

            var dto = input.DataSource as SelfMadeReceiveBillIndex_SaveDto;

            ///主表自定义项
            await billUserService.UpdateBillAsync(new BillUserDefineParams
            {
                BillNumberId = dto.Guid,
                InOrOut = (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE
            });

            // Because Count is null-conditional, a null or empty list skips the loop.
            if (dto.Products?.Count > 0)
            {
                ///自制入库单产成品自定义表更新
                foreach (var item in dto.Products)
                {
                    // Each row's user-defined record is keyed by its RowID together with the bill
                    // GUID.
                    var detailBillUser = new BillUserDefineEntity();
                    detailBillUser.Id = item.RowID;
                    detailBillUser.BillNumberId = dto.Guid;
                    detailBillUser.InOrOut = (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE;

                    await this.billUserApp.UpdateBillAsync(new BillUserDefineParams
                    {
                        BillUserDefine = detailBillUser
                    });
                }
            }

            if (dto.Details?.Count > 0)
            {
                ///自制入库单材料自定义表更新
                foreach (var item in dto.Details)
                {
                    var detailBillUser = new BillUserDefineEntity();
                    detailBillUser.Id = item.RowID;
                    detailBillUser.BillNumberId = dto.Guid;
                    detailBillUser.InOrOut = (int)BillType.生产领料单;

                    await this.billUserApp.UpdateBillAsync(new BillUserDefineParams
                    {
                        BillUserDefine = detailBillUser
                    });
                }
            }


        }

        #endregion

        #region 加载单据
        /// <summary>
        /// 根据自制调拨单加载单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task<ILoadBillAppProvider> LoadBillBySelfMadeDispatchBillAsync(LoadBillInputDto input)
        {
            // Starts from a new empty receive bill; the header and rows are filled from the
            // dispatch bill below.
            var bill = new SelfMadeReceiveBillIndex_LoadBillDto();
            //根据id取信息
            input.NotFormatter = true;
            var billnumberid = await this.GetBillByBillNumberId<SelfMadeDispatchBillIndex_LoadBillDto>(input.BillNumberID.ToLong());
            LoadBillByDispatch(bill, billnumberid);

            bill.AutoCode = "";//自制入库单编号随机生成规则
            bill.BillDate = DateTime.Now;//单据日期
            bill.ShipDate = DateTime.Now;


            // Rows filled while copying the dispatch bill are discarded and rebuilt through
            // billProductProvider.
            bill.products.Clear();
            bill.materials.Clear();

            //产成品
            var ptypeProducts = await this.billProductProvider.GenProductsFromBill<SelfMadeReceiveBill_Product_LoadBillDto>(a => new GenerateProductsFromBillInput
            {
                BillNumberID = a.BillNumberID,
                BillRowID = a.RelativeProductRowID,
                ProductId = a.ProductId,
                ProductType = ProductType.SelfMadeProduct,
                ProductId2 = a.ProductID,
                QtyPrecision = bill.QtyPrecision,
                Qty = a.Qty
            });
            bill.products.AddRange(ptypeProducts);

            CommonService commonService = IocManager.Instance.Resolve<CommonService>();
            var stocks = commonService.GetStocks();
            StockDto onlyStock = null;
            CargoStockDto onlyStockDefaultCargo = null;
            // A warehouse is used as the default only when exactly one exists; with none or
            // several, rows without a warehouse keep their KID.
            if (stocks.Count() == 1)//默认仓库无值时默认单仓库
            {
                onlyStock = stocks.FirstOrDefault();
                // With exactly one warehouse, a missing default cargo for it gives null, and the
                // cargo is then left unset.
                onlyStockDefaultCargo = commonService.GetStockDefaultCargos().FirstOrDefault(t => t.KID == onlyStock.Kid);
            }
            ptypeProducts.ForEach(item =>
            {
                // A product row with no warehouse (KID 0 or less) takes the single warehouse and,
                // when found, its default cargo.
                if (item.KID <= 0 && onlyStock != null)
                {
                    item.KID = onlyStock.Kid;
                    item.KFullName = onlyStock.Kfullname;
                    if (onlyStockDefaultCargo != null)
                    {
                        item.CargoId = onlyStockDefaultCargo.CargoID;
                        item.CargoFullName = onlyStockDefaultCargo.CargoFullName;
                    }
                }
                // The first product row that has a warehouse sets the header's in-warehouse; later
                // rows leave it unchanged.
                if (item.KID > 0 && bill.KInId <= 0)
                {
                    bill.KInId = item.KID;
                    bill.KInFullName = item.KFullName;
                }

            });


            //材料
            var ptypeMaterails = await this.billProductProvider.GenMaterialsFromBill<SelfMadeReceiveBill_Material_LoadBillDto>(a => new GenMaterialsFromBillInput
            {
                BillNumberID = a.BillNumberID,
                BillRowID = a.RelativeRowID,
                ProductType = ProductType.SelfMadeMaterial,
                MaterialId = a.ProductId,
                QtyPrecision = bill.QtyPrecision < a.Qty.DecimalLength() ? a.Qty.DecimalLength() : bill.QtyPrecision

            });
            bill.materials.AddRange(ptypeMaterails);
            ISelfMadeBillManager billManager = IocManager.Instance.Resolve<ISelfMadeBillManager>();
            ptypeMaterails.ForEach(item =>
            {
                // Marks the material as coming from a dispatch bill; HandleMaterialAndProductQty
                // reads this marker to choose the trace bill type.
                item.MaterialSource = "调单";
                //根据产成品关联行号取任务单
                var taskBillData = billManager.LoadBill<SelfMadeTaskOrderIndex_LoadBillDto, LoadBillInputDto>(new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto
                {
                    BillNumberID = item.TaskBillNumberID,
                    BillType = BillType.SELFMADE_TASKBILL_VCHTYPE
                }, BillType.SELFMADE_TASKBILL_VCHTYPE));

                // Links each material to a product of the new bill in three steps. The task bill
                // product on the material's relative row gives an ID. The dispatch detail whose
                // FromBillID equals that ID is found. The new bill's product whose FromBillID is
                // that detail's ID supplies RelativeProductRowID.
                var productid = taskBillData.Products.FirstOrDefault(t => t.RelativeProductRowID == item.RelativeProductRowID).ID;

                //根据任务单产成品取调拨单明细
                var disp = billnumberid.Details.FirstOrDefault(t => t.FromBillID == productid);
                var product = bill.products.Find(t => t.FromBillID == disp.ID);

                item.RelativeProductRowID = product.RelativeProductRowID;

            });
            // Materials with zero or negative quantity are removed after linking.
            bill.materials.RemoveAll(t => t.Qty <= 0);

            // The input's bill number is passed on as the source key for the trace relations.
            string taskbillnumberID = input.BillNumberID;
            input.NotFormatter = false;
            return HandleMaterialAndProductQty(bill, taskbillnumberID);
        }

        /// <summary>
        /// 处理单位用量和生产用量
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="taskbillnumberID"></param>
        /// <returns></returns>
        private ILoadBillAppProvider HandleMaterialAndProductQty(SelfMadeReceiveBillIndex_LoadBillDto bill, string taskbillnumberID)
        {
            IBillRetrospectiveAppService billRetrospective = IocManager.Instance.Resolve<IBillRetrospectiveAppService>();
            // Only product rows with Producttype 0 get trace relations, each one gathering the
            // materials that share its RelativeProductRowID.
            foreach (var product in bill.products.Where(a => a.Producttype == 0))
            {

                IList<CreateBillRetrospectiveInput> retrospective = new List<CreateBillRetrospectiveInput>();
                var CurrassemMaterials = bill.materials.Where(a => a.RelativeProductRowID == product.RelativeProductRowID);

                foreach (var material in CurrassemMaterials)
                {
                    // Each material records its row ID, note quantity, base quantity and
                    // conversion factors against its stock quantity.
                    retrospective.Add(new CreateBillRetrospectiveInput
                    {
                        CurrBillKID = material.RowID,
                        ToQty = material.NoteQty,
                        ToBaseQty = material.BaseQty,
                        ToOperationType = material.OperationType,
                        ToDenominator = material.Denominator,
                        ToNumerator = material.Numerator,
                        CurrProductStockQty = material.Qty
                    });
                }
                // This waits for completion, and is keyed by the source bill number with the bill
                // type taken from the materials' source.
                billRetrospective.InitRetrospectiveDetailRelationAsync(taskbillnumberID.ToLong(), CurrassemMaterials.Any(m => m.MaterialSource == "任务单") ? BillType.制造任务单 : BillType.制造调拨单, retrospective).GetAwaiter().GetResult();
            }
            ILoadBillAppProvider result = bill;
            return result;
        }

        /// <summary>
        /// 根据调出仓库下一个单据任务单加载内容
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task<ILoadBillAppProvider> LoadBillBySelfMadeTaskBillAsync(LoadBillInputDto input)
        {
            var bill = new SelfMadeReceiveBillIndex_LoadBillDto();
            //根据id取信息
            input.NotFormatter = true;
            var billnumberid = await this.GetBillByBillNumberId<SelfMadeTaskOrderIndex_LoadBillDto>(input.BillNumberID.ToLong());
            LoadBillBySeflMadeTask(bill, billnumberid);

            bill.products.Clear();
            bill.materials.Clear();
            // Guid is emptied and ID set to -1, so the new bill does not carry the task bill's
            // identity.
            bill.Guid = Guid.Empty;
            bill.ID = -1;

            ///产成品
            var selfMadepptypeProducts = await this.billProductProvider.GenProductsFromBill<SelfMadeReceiveBill_Product_LoadBillDto>(a => new GenerateProductsFromBillInput
            {
                BillNumberID = a.BillNumberID,
                BillRowID = a.RelativeProductRowID,
                ProductId = a.ProductId,
                ProductType = ProductType.SelfMadeProduct,
                ProductId2 = a.ProductID,
                QtyPrecision = bill.QtyPrecision,
                Qty = a.Qty
            });
            bill.products.AddRange(selfMadepptypeProducts);
            if (bill.products.Where(a => a.Producttype == (int)ProductType.SelfMadeProduct).ForEachReturn(t => t.KID == 0 && t.KFullName == "").Count() > 0)
            {
                var stocks = IocManager.Instance.Resolve<ISystemSetProvider>().GetOnlyStock();

                // The single-warehouse fallback applies only when GetOnlyStock returns exactly one
                // warehouse.
                if (stocks.Count() == 1)//默认仓库无值时默认单仓库
                {
                    var onlyStock = stocks.FirstOrDefault();
                    // The bin info of that warehouse becomes the cargo of each self-made product
                    // row with KID 0 and an empty KFullName.
                    var onlyStockDefaultCargo = IocManager.Instance.Resolve<ISystemSetProvider>().GetStockBinInfo(onlyStock.Kid);

                    bill.products.Where(a => a.Producttype == (int)ProductType.SelfMadeProduct).ForEachReturn(t => t.KID == 0 && t.KFullName == "")
                        .ForEach((item) =>
                         {
                             item.KID = onlyStock.Kid;
                             item.KFullName = onlyStock.Kfullname;
                             item.CargoId = onlyStockDefaultCargo.BinId;
                             item.CargoFullName = onlyStockDefaultCargo.BinFullName;
                         });
                    // The header in-warehouse is set only if it is still unset.
                    if (bill.KInId <= 0)
                    {
                        bill.KInId = onlyStock.Kid;
                        bill.KInFullName = onlyStock.Kfullname;
                    }
                }
            }

            //制造任务单产成品默认第一条
            var taskbillproduct = billnumberid.Products.FirstOrDefault();

            var product = bill.products.Where(a => a.Producttype == (int)ProductType.SelfMadeProduct).FirstOrDefault(t => t.RelativeProductRowID == taskbillproduct.RelativeProductRowID);


            //材料
            var ptypeMaterails = await this.billProductProvider.GenMaterialsFromBill<SelfMadeReceiveBill_Material_LoadBillDto>(a => new GenMaterialsFromBillInput
            {
                BillNumberID = a.BillNumberID,
                BillRowID = a.RelativeRowID,
                ProductType = ProductType.SelfMadeMaterial,
                MaterialId = a.ProductId,
                QtyPrecision = bill.QtyPrecision < a.Qty.DecimalLength() ? a.Qty.DecimalLength() : bill.QtyPrecision
            });
            bill.materials.AddRange(ptypeMaterails);

            ptypeMaterails.ForEach(item =>
            {
                // This marker makes HandleMaterialAndProductQty register the relations under the
                // task bill type.
                item.MaterialSource = "任务单";
                // Every generated material is tied to that one product's RelativeProductRowID.
                item.RelativeProductRowID = product.RelativeProductRowID;

            });

            string taskbillnumberID = input.BillNumberID;
            input.NotFormatter = false;
            return HandleMaterialAndProductQty(bill, taskbillnumberID);
        }

        /// <summary>
        /// Builds product rows from the task bills chosen in input. A task bill is used only when a
        /// stock entry names it with the same product. Rows are merged per product, and a blank row
        /// is appended.
        /// </summary>
        public virtual async Task<List<GenSelfMadeReceiveBill_Product_Output>> GenSelfMadeReceiveBill_Product(GenSelfMadeReceive_input input)
        {
            var dto = new List<GenSelfMadeReceiveBill_Product_Output>();
            var stocks = IocManager.Instance.Resolve<ISystemSetProvider>().GetOnlyStock();
            // The join keeps task bills whose ID matches an entry's SelfMadeTaskBillId and whose
            // ProductID matches that entry's ProductId; a task bill named by two matching entries
            // appears twice.
            var selfMadeTaskBills = (from s in input.StockNos
                                     join task in input.SelfMadeTaskBill on s.SelfMadeTaskBillId equals task.ID
                                     where s.ProductId == task.ProductID
                                     select task).ToList();
            foreach (SelfMadeTaskOrderIndex_LoadBillDto payItem in selfMadeTaskBills)
            {
                // The quantity is the StockQty of the first stock entry that names this task bill.
                var qty = input.StockNos.FirstOrDefault(t => t.SelfMadeTaskBillId == payItem.ID).StockQty.ToDecimal();

                // Task product rows without a positive ReceiveStockQty take that quantity;
                // positive values stay.
                payItem.Products.ForEach(t => t.ReceiveStockQty = t.ReceiveStockQty > 0 ? t.ReceiveStockQty : qty);

                // LastRowID is the task bill's product row count. The warehouse defaults to the
                // first stock returned, or to 0 and an empty name when there is none.
                dto.Add(new GenSelfMadeReceiveBill_Product_Output
                {
                    ID = payItem.ID,
                    ProductID = payItem.ProductID,
                    ProductName = payItem.ProductName,
                    ProductFullName = payItem.ProductFullName,
                    ProductSpec = payItem.ProductSpec,
                    Qty = qty,
                    BaseQty = payItem.BaseQty,
                    LastRowID = payItem.Products.Count(),
                    Guid = input.Guid,
                    KInId = stocks.Count() > 0 ? stocks[0].Kid : 0,
                    KInFullName = stocks.Count() > 0 ? stocks[0].Kfullname : "",
                    RelativeProductRowID = payItem.Products[0].RelativeProductRowID
                });
            }

            //合并
            var groupDto = from p in dto
                           group p by p.ProductID into g
                           select g.Key;

            // An empty dto makes Max throw InvalidOperationException. The highest task bill ID
            // plus one becomes LastRowID of the trailing blank row; for example, 42 gives 43.
            var maxTaskbillID = dto.Max(a => a.ID);

            List<GenSelfMadeReceiveBill_Product_Output> dataSource = new List<GenSelfMadeReceiveBill_Product_Output>();
            // One row is kept per product: the first row of the group, given the summed Qty and
            // BaseQty. For example, two task bills of product 7 with 3 and 5 yield one row with 8.
            foreach (var item in groupDto)
            {
                var temp = dto.FirstOrDefault(a => a.ProductID == item);
                temp.Qty = dto.Where(a => a.ProductID == temp.ProductID).ForEachReturn(b => b.Qty).Sum(a => a);
                temp.BaseQty = dto.Where(a => a.ProductID == temp.ProductID).ForEachReturn(b => b.BaseQty).Sum(a => a);

                // The kept row's task bill is reloaded so RelativeProductRowID points at its
                // product row whose relative row equals LastRelativeRowID.
                var taskBillData = await this.GetBillByBillNumberId<SelfMadeTaskOrderIndex_LoadBillDto>(new LoadBillInputDto
                {
                    BillNumberID = temp.ID.ToString(),
                    BillType = BillType.SELFMADE_TASKBILL_VCHTYPE
                });
                temp.RelativeProductRowID = taskBillData.Products.FirstOrDefault(a => a.RelativeProductRowID == taskBillData.LastRelativeRowID).RelativeProductRowID;
                dataSource.Add(temp);
            }


            // The merged dataSource is returned with this trailing blank row.
            dataSource.Add(new GenSelfMadeReceiveBill_Product_Output
            {
                ID = 0,
                AllocateInType = 1,
                AllocateType = 3,
                Remark = "",
                LastRowID = maxTaskbillID.ToInt() + 1
            });

            return dataSource;
        }



        /// <summary>
        /// Builds material rows from the detail lines of the matched task bills, one row per detail
        /// line. Each row is tagged with the task bill ID and the first product's relative row ID.
        /// </summary>
        public virtual async Task<List<GenSelfMadeReceiveBill_Material_Output>> GenSelfMadeReceiveBill_Material(GenSelfMadeReceive_input input)
        {
            var dto = new List<GenSelfMadeReceiveBill_Material_Output>();
            var selfMadeTaskBills = (from s in input.StockNos
                                     join task in input.SelfMadeTaskBill on s.SelfMadeTaskBillId equals task.ID
                                     where s.ProductId == task.ProductID
                                     select task).ToList();
            foreach (SelfMadeTaskOrderIndex_LoadBillDto payItem in selfMadeTaskBills)
            {

                foreach (TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.SelfMadeTaskBillDetail_LoadBillDto it in
                    payItem.Details)
                {
                    dto.Add(new GenSelfMadeReceiveBill_Material_Output
                    {
                        ID = payItem.ID,
                        RelativeRowID = it.RelativeRowID,
                        ProductID = it.ProductID,
                        ProductName = it.ProductName,
                        ProductFullName = it.ProductFullName,
                        ProductSpec = it.ProductSpec,
                        QtyPrecision = it.QtyPrecision,
                        Qty = it.Qty,
                        BaseQty = it.BaseQty,
                        LastRowID = payItem.Details.Count(),
                        Guid = input.Guid,
                        KOutId = it.KOutId,
                        KOutFullName = it.KOutFullName,
                        RelativeProductRowID = payItem.Products[0].RelativeProductRowID
                    });
                }
            }

            //合并
            var groupDto = from p in dto
                           group p by p.ProductID into g
                           from o in g
                           select o.Guid;

            var maxTaskbillID = dto.Max(a => a.ID);

            List<GenSelfMadeReceiveBill_Material_Output> dataSource = new List<GenSelfMadeReceiveBill_Material_Output>();
            foreach (var item in groupDto)
            {
                var temp = dto.FirstOrDefault(a => a.Guid == item);
                temp.Qty = dto.Where(a => a.ProductID == temp.ProductID).ForEachReturn(b => b.Qty).Sum(a => a);
                temp.BaseQty = dto.Where(a => a.ProductID == temp.ProductID).ForEachReturn(b => b.BaseQty).Sum(a => a);

                var taskBillData = await this.GetBillByBillNumberId<SelfMadeTaskOrderIndex_LoadBillDto>(new LoadBillInputDto
                {
                    BillNumberID = temp.ID.ToString(),
                    BillType = BillType.SELFMADE_TASKBILL_VCHTYPE
                });
                temp.RelativeRowID = taskBillData.Products.FirstOrDefault(a => a.RelativeProductRowID == taskBillData.LastRelativeRowID).RelativeProductRowID;
                dataSource.Add(temp);
            }


            dataSource.Add(new GenSelfMadeReceiveBill_Material_Output
            {
                ID = 0,
                ProductionQty = 1,
                IfEssential = true,
                Remark = "",
                LastRowID = maxTaskbillID.ToInt() + 1
            });

            return dto;

        }

        #endregion

        #region 白坯
        /// <summary>
        /// Fills the header from the dispatch bill using its Qty, then converts its materials into
        /// the new bill's material list through the cached receive bill provider.
        /// </summary>
        private void LoadBillByDispatch(SelfMadeReceiveBillIndex_LoadBillDto billentity, SelfMadeDispatchBillIndex_LoadBillDto entity)
        {
            IBillHeaderAppService billHeaderApp = IocManager.Instance.Resolve<IBillHeaderAppService>();

            DefaultLoadBillProvider<SelfMadeReceiveBillIndex_LoadBillDto> loadBillProvider = new DefaultLoadBillProvider<SelfMadeReceiveBillIndex_LoadBillDto>(new CachedSelfMadeReceiveBillProvider());

            loadBillProvider.BillFillHeadData(billHeaderApp, billentity, entity.Qty);
            loadBillProvider.BillFillMaterialData(billProductApp, new LoadBillGenFieldMaterialInput<SelfMadeDispatchBillMaterial_LoadBillDto>
            {
                Materials = entity.materials,
                ConvertMaterials = billentity.materials,
                FillMaterial = new CachedSelfMadeReceiveBillProvider()
            });


        }

        /// <summary>
        /// 根据任务单加载内容 选择材料
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="entity"></param>
        private void LoadBillBySeflMadeTask(SelfMadeReceiveBillIndex_LoadBillDto bill, SelfMadeTaskOrderIndex_LoadBillDto entity)
        {
            // Works like the dispatch path but converts the task bill's detail lines into the
            // receive bill's materials.
            IBillHeaderAppService billHeaderApp = IocManager.Instance.Resolve<IBillHeaderAppService>();

            DefaultLoadBillProvider<SelfMadeReceiveBillIndex_LoadBillDto> loadBillProvider = new DefaultLoadBillProvider<SelfMadeReceiveBillIndex_LoadBillDto>(new CachedSelfMadeReceiveBillProvider());

            loadBillProvider.BillFillHeadData(billHeaderApp, bill, entity.Qty);
            loadBillProvider.BillFillMaterialData(billProductApp, new LoadBillGenFieldMaterialInput<SelfMadeTaskBillDetail_LoadBillDto>
            {
                Materials = entity.Details,
                ConvertMaterials = bill.materials,
                FillMaterial = new CachedSelfMadeReceiveBillProvider()
            });


        }
        #endregion

    }

    /// <summary>
    /// Save object that reports the self-made receive bill type; GetBillObjectMapper wraps save
    /// dtos in it.
    /// </summary>
    internal class SelfMadeReceiveBillSaveObject : BillObjectMapper<SelfMadeReceiveBillIndex_SaveDto>
    {
        public SelfMadeReceiveBillSaveObject(SelfMadeReceiveBillIndex_SaveDto dto) : base(dto)
        {
        }

        public override BillType GetBillType()
        {
            return BillType.SELFMADE_RECEIVEBILL_VCHTYPE;
        }
    }
}
