#region 程序文件说明
//===================================================================
// 程序名称: 组合拆装单导入
// 作 用: 组合拆装单导入
//===================================================================
#endregion
namespace TelriDor.Web.CoreModules.Application.Application.Sale.PacketBill
{
    using TelriDor.DbConnection;
    using Galbenia.Dependency;
    using Galbenia.AutoMappers;
    using System.Collections.Generic;
    using System.Linq;
    using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain;
    using System;
    using TelriDor.Web.Core.Import.Model;
    using TelriDor.Web.Core.Import.Model.WholeInfo;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.Config;
    using TelriDor.Web.CoreModules.Application.Common.Validation;
    using System.ComponentModel.DataAnnotations;
    using TelriDor.Web.BillPublicService.FeeAccount;
    using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain;
    using TelriDor.Web.Core.Import.WholeBillImport;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.FrameWorks.Runtime.Validation;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.BillPublicService.UserDefine.Entity;
    using TelriDor.Web.Models.Auditing;
    /// <summary>
    /// 组合拆装单导入
    /// </summary>
    [IocServiceNamed("PacketBillImportProvider")]
    public class PacketBillImportProvider : WholeBillImport, ITransientDependency
    {
        private IPacketBillDomainService domainService;

        /// <summary>
        /// 映射类
        /// </summary>
        private ICreateMapper mapper { get; set; }

        /// <summary>
        /// 构造组合拆装单导入
        /// </summary>
        /// <param name="domainService"></param>
        public PacketBillImportProvider(IPacketBillDomainService domainService,
            ICreateMapper mapper)
        {
            this.domainService = domainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// 保存导入的数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override void SaveExcelData(Object data, List<ResultData> resultList)
        {
            // One entity instance is created here and refilled on every pass of the loop, so each
            // per-bill collection is reassigned before use: FeeAccount and FeeDetails just below,
            // and DetailsIn and DetailsOut inside ConvertData. This keeps one bill's rows from
            // being added to the next bill's rows.
            PacketBillEntity packetbilldata = new PacketBillEntity();
            // The as cast gives null when data is not a List<WholePacketIndexModelDto>, and the
            // Count access in the loop header would then throw.
            List<WholePacketIndexModelDto> list = data as List<WholePacketIndexModelDto>;
            // resultList has one slot per imported detail row, not per bill, and is written by
            // index. A bill with DetailNum 3 fills three consecutive slots. For example, bills
            // with DetailNum 2 and 3 use slots 0–1 and 2–4, so resultList must already hold at
            // least the sum of all DetailNum values.
            int rownum = 0;//正确订单记录在列表中的位置。

            for (int i = 0; i < list.Count; i++)
            {
                WholePacketIndexModelDto bill = list[i];

                packetbilldata.FeeAccount = new List<FeeAccountEntity>();
                packetbilldata.FeeDetails = new List<FeeDetailEntity>();
                // Bills that already carry an error from Verify are not saved. rownum still moves
                // past their DetailNum slots so later bills write to the right positions, and the
                // entries Verify made for the skipped bill stay as they are.
                if (!string.IsNullOrEmpty(bill.ErrMsg))
                {
                    rownum += bill.DetailNum;
                    continue;
                }
                // The map configuration covers the header, the detail rows, the user-defined index
                // and detail lines and the account lines. The header values land on the shared
                // entity before ConvertData rebuilds its detail lists.
                mapper.Map<WholePacketIndexModelDto, PacketBillEntity>(bill, packetbilldata,
                     new MapperconfigExpression(ex =>
                     {
                         ex.CreateMap<WholePacketIndexModelDto, PacketBillEntity>();
                         ex.CreateMap<WholePacketBillModelDto, PacketBillDetailEntity>();
                         ex.CreateMap<WholeUserDefineIndexDto, BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity>();
                         ex.CreateMap<WholeUserDefineIndexDto, BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
                         ex.CreateMap<WholeImportAccount, ATypeDetailEntity>();
                     }));
                // msg holds the outcome of the checks below. Each failing check overwrites it, so
                // when several fail, only the last one assigned reaches resultList. An empty msg
                // is the only path to ImportBill.
                string msg = "";
                // ConvertData must run before DetailFeeTotal, PackageModel and the checks, because
                // it rebuilds DetailsIn and DetailsOut and sets PacketDiff, which all of those
                // read.
                ConvertData(bill, packetbilldata);
                // Each fee share row becomes one FeeAccountEntity, and a null FeeSharelist yields
                // no fee accounts. FeeAID and FeeBID are read with .Value, so a share row missing
                // either one throws here. A missing FeePayAID becomes 0.
                foreach (WholeFeeShare feeShareDetail in bill.FeeSharelist ?? Enumerable.Empty<WholeFeeShare>())
                {
                    var feeentity = new FeeAccountEntity()
                    {
                        FeeAID = feeShareDetail.FeeAID.Value,
                        FeeBID = feeShareDetail.FeeBID.Value,
                        NTotalFee = feeShareDetail.NTotalFee,
                        TotalFee = feeShareDetail.NTotalFee,
                        FeePayAID = feeShareDetail.FeePayAID.HasValue ? feeShareDetail.FeePayAID.Value : 0
                    };

                    // Every account line of the share becomes a multi-account detail carrying its
                    // pay account and in-money amount. feeaccountlist is iterated without a null
                    // fallback.
                    foreach (WholeFeeAccount acc in feeShareDetail.feeaccountlist)
                    {
                        var accdetail = new FeeMulAccountDetailEntity();
                        accdetail.FeePayAID = acc.FeePayAID.Value;
                        accdetail.NTotalInMoney = acc.NFeeTotalInMoney;
                        accdetail.TotalInMoney = acc.NFeeTotalInMoney;
                        feeentity.FeeMulAccountDetails.Add(accdetail);
                    }
                    // Only account lines whose FeePayAID equals the fee account's own FeePayAID
                    // are summed. For example, lines (5, 10) and (7, 4) under FeePayAID 5 give 10.
                    feeentity.TotalInMoney = feeentity.FeeMulAccountDetails.Where(a => a.FeePayAID == feeentity.FeePayAID).Sum(t => t.TotalInMoney);
                    feeentity.NTotalInMoney = feeentity.TotalInMoney;
                    packetbilldata.FeeAccount.Add(feeentity);
                }
                // DetailFeeTotal reads FeeAccount[0], so it has to follow the fee loop.
                // PackageModel then sums the fee accounts and numbers the rows.
                DetailFeeTotal(bill, packetbilldata);
                PackageModel(packetbilldata);
                // These checks run only when ConvertData mapped the PacketDiff text to 1.
                if (packetbilldata.PacketDiff == 1)
                {
                    // Null in-row totals count as 0. When every in row totals 0, there is no base
                    // to split the difference across.
                    if (packetbilldata.DetailsIn.Sum(it => it.Total ?? 0) == 0)
                    {
                        msg = "由于入库成本金额合计为0，拆装差价按金额比例无法计算，请选择“计入拆装差价”后重试！";
                    }

                    // The costing-method combination rules apply only when
                    // UserConfigSetting.Costing is 4.
                    if (UserConfigSetting.Costing == 4)
                    {
                        // Taken together, these four tests reject any bill in which CostingMethod
                        // 0 and CostingMethod 2 both appear anywhere among its in and out rows.
                        // All four set the same message.
                        if (packetbilldata.DetailsIn.Exists(t => t.CostingMethod == 0) && (packetbilldata.DetailsIn.Exists(t => t.CostingMethod == 2) || packetbilldata.DetailsIn.Exists(t => t.CostingMethod == 2)))
                        {
                            msg = "使用“按金额比例重新计算差额成本”出入库明细不允许移动加权、全月平均成本算法的商品同时存在，请确认后重试！";
                        }
                        if (packetbilldata.DetailsOut.Exists(t => t.CostingMethod == 0) && (packetbilldata.DetailsOut.Exists(t => t.CostingMethod == 2) || packetbilldata.DetailsIn.Exists(t => t.CostingMethod == 2)))
                        {
                            msg = "使用“按金额比例重新计算差额成本”出入库明细不允许移动加权、全月平均成本算法的商品同时存在，请确认后重试！";
                        }
                        if (packetbilldata.DetailsIn.Exists(t => t.CostingMethod == 2) && (packetbilldata.DetailsIn.Exists(t => t.CostingMethod == 0) || packetbilldata.DetailsIn.Exists(t => t.CostingMethod == 0)))
                        {
                            msg = "使用“按金额比例重新计算差额成本”出入库明细不允许移动加权、全月平均成本算法的商品同时存在，请确认后重试！";
                        }
                        if (packetbilldata.DetailsOut.Exists(t => t.CostingMethod == 2) && (packetbilldata.DetailsOut.Exists(t => t.CostingMethod == 0) || packetbilldata.DetailsIn.Exists(t => t.CostingMethod == 0)))
                        {
                            msg = "使用“按金额比例重新计算差额成本”出入库明细不允许移动加权、全月平均成本算法的商品同时存在，请确认后重试！";
                        }

                        // countout1 counts out rows with method 0, countout3 counts out rows with
                        // method 2, and countIn2 counts in rows with method 1 or 3. When out rows
                        // of both methods meet such in rows, the method 2 message wins because it
                        // is assigned last.
                        int countout1 = packetbilldata.DetailsOut.Where(it => it.CostingMethod == 0).Count();
                        int countout3 = packetbilldata.DetailsOut.Where(it => it.CostingMethod == 2).Count();
                        int countIn2 = packetbilldata.DetailsIn.Where(it => it.CostingMethod == 1 || it.CostingMethod == 3).Count();
                        if (countout1 > 0 && countIn2 > 0)
                        {
                            msg = "当出库商品成本算法为“移动加权”且入库商品成本算法为“先进先出”或“手工指定”的时候，拆装差价只能选择“计入拆装差价”，请确认后重试！";
                        }

                        if (countout3 > 0 && countIn2 > 0)
                        {
                            msg = "当出库商品成本算法为“全月平均”且入库商品成本算法为“先进先出”或“手工指定”的时候，拆装差价只能选择“计入拆装差价”，请确认后重试！";
                        }
                    }
                }

                // When both lists are empty, the out-goods message is what remains, since it is
                // tested second.
                if (packetbilldata.DetailsIn.Count == 0)
                {
                    msg = "入库商品缺失！";
                }
                if (packetbilldata.DetailsOut.Count == 0)
                {
                    msg = "出库商品缺失！";
                }
                //判断序列号
                //入库商品
                string serilCheckOut = CheckBillSerio<PacketBillDetailEntity>(packetbilldata.DetailsIn);
                // Serials are checked for repeats within the in rows first. Only when those are
                // unique are the out rows checked, on their own. A serial that appears once among
                // the in rows and once among the out rows is therefore not reported.
                if (!string.IsNullOrEmpty(serilCheckOut))
                {
                    msg = serilCheckOut;
                }
                //出库商品
                if (string.IsNullOrEmpty(serilCheckOut))
                {
                    serilCheckOut = CheckBillSerio(packetbilldata.DetailsOut);
                    if (!string.IsNullOrEmpty(serilCheckOut))
                    {
                        msg = serilCheckOut;
                    }
                }
                bool saveSucess = false;
                if ((string.IsNullOrEmpty(msg)))
                {
                    //插入
                    msg = "导入验证失败!";
                    // The message is set to a generic failure text before the call and cleared
                    // only on success. On failure, result.Msg replaces it.
                    ResultInfo result = domainService.ImportBill(dbContext, packetbilldata);
                    if (result.IsSuccess())
                    {
                        msg = "";
                        saveSucess = true;
                    }
                    else
                    {
                        msg = result.Msg;
                    }
                }
                // Every slot of the bill gets the same message. ReturnID is 0 after a successful
                // save and -2 otherwise. Here RowID is the flat slot index, unlike Verify, where
                // RowID is the 1-based bill position.
                for (int j = 0; j < bill.DetailNum; j++)
                {
                    resultList[rownum] = new ResultData()
                    {
                        ErrMsg = msg,
                        ReturnID = saveSucess ? 0 : -2,
                        RowID = rownum,
                    };

                    rownum++;
                }
            }
        }


        /// <summary>
        /// Each import row can produce an out detail from its PID fields, built through the mapper,
        /// and an in detail from its *_In fields, copied by hand. A row may yield one, both or
        /// neither. Both kinds get their CostingMethod from bas_ptype, a warehouse fallback from
        /// the header and, when cargo space is not managed, a default cargo.
        /// </summary>
        public void ConvertData(WholePacketIndexModelDto billdata, PacketBillEntity bill)
        {
            // jgb becomes configinfo.Rate, and jgc becomes GoodsCostPrice on every in row.
            int jgb = 1;
            int jgc = -1;
            // Only an exact match of this text gives 1. Any other text, null included, gives 0.
            if (billdata.PacketDiff == "按金额比例重新计算差额成本")
            {
                bill.PacketDiff = 1;
            }
            else
            {
                bill.PacketDiff = 0;
            }

            bill.DetailsOut = new List<PacketBillDetailEntity>();
            bill.DetailsIn = new List<PacketBillDetailEntity>();
            // A single configinfo is shared by every ProcProcess created for this bill.
            TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.ConfigInfo configinfo = new UI.Tools.Excel.Import.Bill.Process.ConfigInfo();

            configinfo.billtype = (UI.Tools.Excel.Import.ExcelType)UI.Tools.Excel.Import.BasicInfo.WholeBillTypeEnum.PacketBillImportProvider;
            configinfo.Bybtypemulticode = false;
            configinfo.PriceSelect = UI.Tools.Excel.Import.Bill.Process.PriceSelect.PurchasePrice;
            configinfo.Rate = jgb;
            configinfo.CID = 1;
            foreach (var detail in billdata.Details)
            {
                // PID is compared as a nullable, so a null or non-positive PID produces no out
                // row.
                if (detail.PID > 0)
                {
                    PacketBillDetailEntity PacketDetail = new PacketBillDetailEntity();
                    mapper.Map<WholePacketBillModelDto, PacketBillDetailEntity>(detail, PacketDetail,
                   new MapperconfigExpression(ex =>
                   {
                       ex.CreateMap<WholePacketBillModelDto, PacketBillDetailEntity>();
                       ex.CreateMap<WholeUserDefineIndexDto, UserDefineBillDetailEntity>();
                   }));
                    // Each out row opens its own context from the factory, used for the
                    // default-cargo lookup and ProcProcess, and disposes it at the end of the
                    // block. The costing-method query goes through base.dbContext instead.
                    using (var cm = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        var pumpSearchParam = new SqlDbParameters();
                        pumpSearchParam.Add("@pid", PacketDetail.PID);
                        var search =
                        base.dbContext.SelectFirstRow("SELECT costingmethod from bas_ptype where pid = @pid ", pumpSearchParam);
                        // The costing method is read from the product's bas_ptype row.
                        // SaveExcelData compares it against 0 to 3 in its checks.
                        PacketDetail.CostingMethod = search.GetValue<int>("costingmethod");
                        // Null cost fields become 0, and null batch and remark texts become empty
                        // strings before saving.
                        PacketDetail.CostPrice = PacketDetail.CostPrice ?? 0;//数量为0时，为空
                        PacketDetail.CostTotal = PacketDetail.CostTotal ?? 0;
                        PacketDetail.GoodsNumber = PacketDetail.GoodsNumber ?? "";//防止批次号为空导入数据库query报错
                        PacketDetail.Remarks1 = PacketDetail.Remarks1.AsEmptyIfNull();//防止为空导入数据库query报错
                        PacketDetail.Remarks2 = PacketDetail.Remarks2.AsEmptyIfNull();//防止为空导入数据库query报错
                        // A row warehouse of 0 falls back to the header's KOutID when that is
                        // non-zero.
                        if (PacketDetail.KID == 0 && billdata.KOutID != 0)
                        {
                            PacketDetail.KID = billdata.KOutID;
                        }
                        // With cargo space management off, a row without a cargo takes the
                        // warehouse's default cargo, or 0 when the warehouse has none.
                        if (!UserConfigSetting.mngcargospace)
                        {
                            if (!PacketDetail.CargoID.HasValue || PacketDetail.CargoID.Value == 0)
                            {
                                //获取默认仓位
                                CargoStockDto defaultcargo = GetDefaultCargo(PacketDetail.KID, cm);
                                if (defaultcargo != null)
                                {
                                    PacketDetail.CargoID = defaultcargo.CargoID;
                                }
                                else
                                {
                                    PacketDetail.CargoID = 0;
                                }
                            }
                        }
                        var process = new UI.Tools.Excel.Import.Bill.Process.ProcProcess(cm, configinfo);
                        process.GoodsNumDetail(PacketDetail);

                        // When MQty is non-zero, CostTotal is recomputed as CostPrice times Qty
                        // and passed through ToTotal. For example, 2.5 × 4 gives 10.
                        if (PacketDetail.CostPrice != null && PacketDetail.MQty != 0)
                        {
                            //成本金额
                            PacketDetail.CostTotal = (PacketDetail.CostPrice.Value * PacketDetail.Qty).ToTotal();
                        }
                    }
                    bill.DetailsOut.Add(PacketDetail);
                }

                // The in row is built field by field from the *_In columns, with missing nullable
                // numbers set to 0 and ids cast to int.
                if (detail.PID_In > 0)
                {
                    using (var cm = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        PacketBillDetailEntity detailIn = new PacketBillDetailEntity();
                        detailIn.PID = (int)detail.PID_In;
                        detailIn.KID = detail.KID_In ?? 0;
                        detailIn.MQty = detail.MQty_In ?? 0;
                        detailIn.Qty = detail.Qty_In ?? 0;
                        detailIn.ItemID = detail.ItemID_In ?? 0;
                        detailIn.FloatQty = detail.FloatQty_In ?? 0;
                        detailIn.FloatUID = (int)(detail.FloatUID_In ?? 0);
                        detailIn.FloatUnitRate = detail.FloatUnitRate_In ?? 0;
                        detailIn.UID = (int)(detail.UID_In ?? 0);
                        detailIn.MUID = (int)(detail.MUID_In ?? 0);
                        detailIn.MUnitRate = detail.MUnitRate_In ?? 0;
                        detailIn.Price = (decimal)(detail.PriceInfo_In ?? 0);
                        detailIn.CargoID =(int)(detail.CargoID_In ??0);
                        detailIn.Remarks = detail.Remarks_In;
                        detailIn.Serial = detail.Serial_In;
                        detailIn.ProduceDate = detail.ProduceDate_In;
                        detailIn.ValidDate = detail.ValidDate_In;
                        detailIn.GoodsNumber = detail.GoodsNumber_In;
                        detailIn.Remarks1 = detail.Remarks1_In;
                        detailIn.Remarks2 = detail.Remarks2_In;
                        detailIn.GoodsCostPrice = jgc;
                        detailIn.TotalFee = detail.NTotalFee ?? 0;
                        // Total is computed only when MQty_In was supplied: Qty times Price passed
                        // through ToTotal. For example, Qty 3 at Price 12.5 gives 37.5. Otherwise
                        // Total keeps its default, which CaculateMoney counts as 0.
                        if (detail.MQty_In != null)
                        {
                            detailIn.Total = detailIn.Qty * detailIn.Price;

                            if (detailIn.Total != null)
                            {
                                detailIn.Total = detailIn.Total.Value.ToTotal();
                            }
                        }
                        //成本金额
                        detailIn.CostTotal = detailIn.CostTotal ?? 0;
                        // The in row's cost fields are not taken from the import and are only kept
                        // non-null here.
                        detailIn.CostPrice = detailIn.CostPrice ?? 0;
                        detailIn.GoodsNumber = detailIn.GoodsNumber ?? "";//防止批次号为空导入数据库query报错
                        detailIn.Remarks1 = detailIn.Remarks1.AsEmptyIfNull();//防止为空导入数据库query报错
                        detailIn.Remarks2 = detailIn.Remarks2.AsEmptyIfNull();//防止为空导入数据库query报错
                        // A missing in warehouse falls back to the header's KInID, mirroring the
                        // out row.
                        if (detailIn.KID == 0 && billdata.KInID != 0)
                        {
                            detailIn.KID = billdata.KInID;
                        }

                        if (!UserConfigSetting.mngcargospace)
                        {
                            if (!detailIn.CargoID.HasValue || detailIn.CargoID.Value == 0)
                            {
                                //获取默认仓位
                                CargoStockDto defaultcargo = GetDefaultCargo(detailIn.KID, cm);
                                if (defaultcargo != null)
                                {
                                    detailIn.CargoID = defaultcargo.CargoID;
                                }
                                else
                                {
                                    detailIn.CargoID =0;
                                }
                            }
                        }
                        
                        // The in row's costing method comes from the same bas_ptype lookup as the
                        // out row, keyed by PID_In.
                        var pumpSearchParam = new SqlDbParameters();
                        pumpSearchParam.Add("@pid", detailIn.PID);
                        var search =
                        base.dbContext.SelectFirstRow("SELECT costingmethod from bas_ptype where pid = @pid ", pumpSearchParam);
                        detailIn.CostingMethod = search.GetValue<int>("costingmethod");
                       
                        var process = new UI.Tools.Excel.Import.Bill.Process.ProcProcess(cm, configinfo);
                        bill.DetailsIn.Add(detailIn);

                    }
                }
            }

        }
        /// <summary>
        /// Marks the bill as an imported original draft made by the session user. It then fills
        /// default values, recomputes the fee totals, numbers the rows, and finally calls
        /// CaculateMoney. A null bill is ignored.
        /// </summary>
        public void PackageModel(PacketBillEntity bill)
        {
            if (bill == null)
                return;
            // 单据信息
            bill.Draft = true;
            bill.Maker = SessionManager.EID;
            bill.RedReason = bill.RedReason ?? "";
            bill.IfAudit = IfAuditStatus.OriginalDraft;
            bill.SID = UserInfoSetting.SID;
            bill.IsImport = true;
            bill.PrePriceNum = 0;
            bill.TotalFee = bill.TotalFee ?? 0;
            // The fixed values here (PrePriceNum 0, BillNumberID -1) are what every imported bill
            // is saved with.
            bill.BillNumberID = -1L;
            //设置单据中明细, 如果没有限制费用, FeeDetails 会报错
            bill.FeeTotalInMoney = bill.FeeTotalInMoney ?? 0;
            // FeeDetails built earlier by DetailFeeTotal are kept. The fallback only replaces
            // null.
            bill.FeeDetails = bill.FeeDetails ?? new List<FeeDetailEntity>();

            // 计算总金额
            bill.FeeTotalInMoney = bill.FeeAccount.Sum(t => t.FeeMulAccountDetails.Sum(e => e.TotalInMoney));
            foreach (var item in bill.FeeAccount)
            {
                item.FeePayAID = item.FeeMulAccountDetails.Count > 1 ? -9999 : item.FeePayAID;
                item.NTotalInMoney = item.FeeMulAccountDetails.Sum(a => a.NTotalInMoney);
                item.TotalInMoney = item.FeeMulAccountDetails.Sum(a => a.TotalInMoney);
            }
            // TotalFee is the sum of the fee accounts' TotalFee, which SaveExcelData copied from
            // each share's NTotalFee.
            bill.TotalFee = bill.FeeAccount.Sum(t => t.TotalFee);

            // 行号
            int i = 0;
            // In rows and out rows are numbered separately from 0, and a FloatUID of 0 is stored
            // as -1.
            foreach (var detail in bill.DetailsIn)
            {
                detail.__RowIndex = i++;
                detail.FloatUID = detail.FloatUID == 0 ? -1 : detail.FloatUID;
            }
            i = 0;
            foreach (var detail in bill.DetailsOut)
            {
                detail.__RowIndex = i++;
                detail.FloatUID = detail.FloatUID == 0 ? -1 : detail.FloatUID;
            }
            int j = 0;

            // User-defined detail lines are numbered in two groups, InOrOut 1 and InOrOut 0, each
            // starting at 0.
            var defineBillDetails = bill.UserDefineDetail.Where(t => t.InOrOut == 1);
            foreach (var defindetail in defineBillDetails)
            {
                defindetail.__RowIndex = j;
                j++;
            }
            j = 0;
            defineBillDetails = bill.UserDefineDetail.Where(t => t.InOrOut == 0);
            foreach (var defindetail in defineBillDetails)
            {
                defindetail.__RowIndex = j;
                j++;
            }
            // This must come last, since it reads the finished DetailsIn and DetailsOut lists.
            CaculateMoney(bill);
        }

        /// <summary>
        /// TotalQty is the in quantity minus the out quantity, and TotalMoney is the in Total minus
        /// the out CostTotal, with nulls counted as 0. For example, in rows Qty 5 and Total 100
        /// with out rows Qty 2 and CostTotal 60 give TotalQty 3 and TotalMoney 40. Both are reset
        /// first because the entity is reused across bills.
        /// </summary>
        private void CaculateMoney(PacketBillEntity input)
        {
            //总数量=入库总数量-出库总数量
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.DetailsIn.ForEach(item =>
            {
                input.TotalQty += item.Qty;
                input.TotalMoney += item.Total ?? 0m;//数量为0
            });
            input.DetailsOut.ForEach(item =>
            {
                input.TotalQty -= item.Qty;
                input.TotalMoney -= item.CostTotal ?? 0m;//数量为0

            });

        }

        /// <summary>
        /// Looks up the cargo flagged IsDefault=1 for the warehouse and returns the first row
        /// found, or null when there is none. Callers turn null into CargoID 0.
        /// </summary>
        public CargoStockDto GetDefaultCargo(int kid, IDbContext db)
        {
            string sql = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype
                            WHERE  Kid = @kid  AND  IsDefault=1 ";


            var cargoDto = db.Query<CargoStockDto>(sql, new
            {
                kid = kid
            }).FirstOrDefault();
            return cargoDto;
        }

        /// <summary>
        /// Runs before SaveExcelData. For each bill without an error, it stores VerifyDetaiData's
        /// message in item.ErrMsg, which SaveExcelData later uses to skip that bill. The returned
        /// list holds DetailNum entries per bill, each with RowID set to the 1-based bill position.
        /// </summary>
        public override List<ResultData> Verify(object data)
        {
            List<ResultData> resultList = new List<ResultData>();
            List<WholePacketIndexModelDto> list = data as List<WholePacketIndexModelDto>;
            int rownum = 1;
            foreach (var item in list)
            {
                if (string.IsNullOrEmpty(item.ErrMsg))
                {
                    //明细表校验
                    ValidationResult ValidMsg = VerifyDetaiData(item.Details, item);
                    item.ErrMsg = ValidMsg != null ? ValidMsg.ErrorMessage : "";
                    AddValidResult(resultList, ValidMsg, rownum, item.DetailNum, item.ErrNum);
                }
                else
                {
                    for (int i = 0; i < item.DetailNum; i++)
                    {
                        // When ErrNum is set, only the slot at ErrNum shows the real message and
                        // the other slots show a generic failure text. For example, DetailNum 3
                        // with ErrNum 1 gives generic, real, generic. Without ErrNum, every slot
                        // shows the real message.
                        var errMsg = item.ErrNum != null ? "导入验证失败!" : item.ErrMsg;
                        errMsg = item.ErrNum != null && i == item.ErrNum ? item.ErrMsg : errMsg;
                        var result = new ResultData(rownum, -2, errMsg);
                        resultList.Add(result);
                    }
                }
                rownum++;
            }
            return resultList;
        }
        /// <summary>
        /// Returns the first failing check, or null when all pass. Where a row is at fault,
        /// dto.ErrNum is set to its 0-based index. A missing AlertDay is written back as 9999.
        /// </summary>
        public ValidationResult VerifyDetaiData(List<WholePacketBillModelDto> list, WholePacketIndexModelDto dto)
        {
            int rownum = 0;
            if (dto.AlertDay != null)
            {
                if (dto.AlertDay < 0)
                {
                    return new ValidationResult("单据付款期限不能小于0！");
                }
            }
            else
            {
                dto.AlertDay = 9999;
            }
            // When any row has a non-zero fee or fee shares exist, the row fees and share fees
            // must sum to the same value, with nulls skipped. For example, rows 10, null and 5
            // need shares summing to 15.
            if (dto.Details.Any(t => t.NTotalFee != null && t.NTotalFee != default(decimal)) || dto.FeeSharelist?.Count > 0)
            {
                if (dto.FeeSharelist == null || (dto.FeeSharelist.Sum(t => t.NTotalFee) != dto.Details.Sum(t => t.NTotalFee)))
                {
                    return new ValidationResult("表体“费用金额”的和与表尾“费用金额”的值不等！");
                }
            }

            // Decimal places are counted on the amount's text: the characters after the point must
            // not exceed the configured total digits. For example, with 2 configured digits,
            // "12.345" has 3 and is rejected.
            foreach (var item in dto.FeeSharelist ?? Enumerable.Empty<WholeFeeShare>())
            {
                foreach (var acc in item.feeaccountlist)
                {
                    string acclength = acc.NFeeTotalInMoney.ToString();
                    if (acclength.IndexOf('.') > 0)
                    {
                        int fix = TelriDor.Web.Config.DigitConfigSetting.GetRountDigit(DigitType.Total);//配置小数位数
                        if (acclength.Length - acclength.IndexOf('.') - 1 > fix)
                        {
                            return new ValidationResult("明细表中第" + (rownum + 1) + "行信息错误：费用实付金额小数位数不能超过系统配置金额小数位数");
                        }
                    }
                }
            }
            // The rules use else-if, so only the first rule a row matches is checked. The first
            // failing row ends the whole validation.
            foreach (var item in list)
            {
                if (item.IsService && item.NTotalFee != null)
                {
                    dto.ErrNum = rownum;
                    return new ValidationResult("明细表中第" + (rownum + 1) + "行信息错误：服务商品不能分摊费用金额！");
                }
                else if (item.IsService && !string.IsNullOrEmpty(item.Serial))
                {
                    dto.ErrNum = rownum;
                    return new ValidationResult("明细表中第" + (rownum + 1) + "行信息错误：服务商品，不能输入序列号!");
                }

                else if (UserConfigSetting.IsFreeItem && item.ItemTypeID > 0 && item.ItemID <= 0)
                {
                    dto.ErrNum = rownum;
                    return new ValidationResult("明细表中第" + (rownum + 1) + "行信息错误：该商品必须填写正确的自由项");

                }
                else if (item.NTotalFee != null)
                {
                    string length = item.NTotalFee.ToString();
                    if (length.IndexOf('.') > 0)
                    {
                        int fix = TelriDor.Web.Config.DigitConfigSetting.GetRountDigit(DigitType.Total);//配置小数位数
                        if (length.Length - length.IndexOf('.') - 1 > fix)
                        {
                            dto.ErrNum = rownum;
                            return new ValidationResult("明细表中第" + (rownum + 1) + "行信息错误：费用金额小数位数不能超过系统配置金额小数位数");
                        }
                    }
                }

                rownum++;
            }
            rownum = 0;
            // A second pass checks produce date, batch number and valid date for each out product
            // and each in product present on a row, stopping at the first error.
            foreach (var detail in list)
            {
                if (detail.PID != null)
                {
                    List<ValidationResult> check1 = CommonAppValidator.CheckProduceValiGoods(base.dbContext, detail.PID.Value, detail.ProduceDate, detail.GoodsNumber, detail.ValidDate, rownum + 1);
                    if (check1.HasError())
                    {
                        dto.ErrNum = rownum;
                        return check1.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                    }
                    List<ValidationResult> check2 = CommonAppValidator.CheckPtypeValidate(detail.ValidDate, rownum, "", "usercode");
                    if (check2.HasError())
                    {
                        dto.ErrNum = rownum;
                        return check2.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                    }
                }
                if (detail.PID_In != null)
                {
                    List<ValidationResult> check1 = CommonAppValidator.CheckProduceValiGoods(base.dbContext, detail.PID_In.Value, detail.ProduceDate_In, detail.GoodsNumber_In, detail.ValidDate_In, rownum + 1);
                    if (check1.HasError())
                    {
                        dto.ErrNum = rownum;
                        return check1.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                    }
                    List<ValidationResult> check2 = CommonAppValidator.CheckPtypeValidate(detail.ValidDate_In, rownum, "", "usercode");
                    if (check2.HasError())
                    {
                        dto.ErrNum = rownum;
                        return check2.FirstOrDefault(t => !string.IsNullOrEmpty(t.ErrorMessage));
                    }
                }
                rownum++;
            }

            return null;

        }
        /// <summary>
        /// Adds DetailNum entries for one bill. With no error, every entry gets code 0 and an empty
        /// message. With an error, entries get -2, and when errorNum is set, only the entry at
        /// errorNum carries the real message.
        /// </summary>
        private void AddValidResult(List<ResultData> output, ValidationResult input, int rowId, int detailNum, int? errorNum)
        {
            if (input == null)
            {
                for (int j = 0; j < detailNum; j++)
                {
                    output.Add(new ResultData(rowId, 0, ""));
                }
            }
            else
            {
                for (int i = 0; i < detailNum; i++)
                {
                    var errMsg = errorNum != null ? "导入验证失败" : input.ErrorMessage;
                    output.Add(new ResultData(rowId, -2, i == errorNum ? input.ErrorMessage : errMsg));
                }
            }
        }

        /// <summary>
        /// 验证单据明细序列号是否重复，
        /// 相同返回“单据中序列号有重复”
        /// 不相同返回空
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="details"></param>
        /// <returns></returns>
        private string CheckBillSerio<T>(List<T> details)
        {
            // Every serial field is split on the 'я' character, and each piece is compared with
            // all pieces seen so far in the given rows. For example, "A" followed by "BяA" is
            // reported as a repeat. The first repeat returns at once.
            List<string> serials = new List<string>();
            foreach (var detail in details)
            {
                var serial = detail.GetStringValue("Serial");
                if (!string.IsNullOrEmpty(serial))
                {

                    var arrSerials = serial.Split('я');
                    foreach (var item in arrSerials)
                    {
                        if (serials.Contains(item))
                        {
                            return "单据中序列号有重复";
                        }
                        serials.Add(item);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// FeeDetails is replaced on every call. Each row with NTotalFee adds one fee detail
        /// charged to the first fee account's FeeAID, with __RowIndex set to the row's position in
        /// Details. When there are no fee accounts, the list stays empty.
        /// </summary>
        public void DetailFeeTotal(WholePacketIndexModelDto dto, PacketBillEntity bill)
        {
            bill.FeeDetails = new List<FeeDetailEntity>();
            if (dto.Details.Any(t => t.NTotalFee != null) && bill.FeeAccount.Count > 0)
            {
                foreach (var rowdto in dto.Details.Where(t => t.NTotalFee != null))
                {
                    var fee = new FeeDetailEntity()
                    {
                        FeeAID = bill.FeeAccount[0].FeeAID,
                        NTotalFee = (decimal)rowdto.NTotalFee,
                        TotalFee = (decimal)rowdto.NTotalFee,
                        __RowIndex = dto.Details.IndexOf(rowdto)
                    };
                    bill.FeeDetails.Add(fee);
                }
            }
        }
    }
}
