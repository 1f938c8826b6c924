/*
 * Saves and loads MRP bills against the database. Save opens one context and one transaction. It
 * fills in a missing bill date and bill code, hands the entity to the domain service, updates the
 * bill-code seed for new bills, and then commits or rolls back, turning each outcome into a
 * BillResultOutput. LoadBill reads the Bill_MRPIndex header row into an MRPIndexEntity and its
 * MRPCostingConfig. It then runs one query per detail table (compute basis, report, BOM
 * adjustment, self-made, subcontract and buy lines) and fills one list on the entity from each.
 * Each method creates and disposes its own context from dbFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Domain.MRP;
using TelriDor.Web.Core.Billings.Exceptions;
using Galbenia;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Dogs;
using Galbenia.Web.Script;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity;
using JalviTec.ORM;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Application.MRP
{
    /// <summary>
    /// Application Service  provider
    /// </summary>
    [IocServiceNamed("MRP_VCHTYPE")]
    public class MRPComputeAppService : BillBaseAppProvider, IMRPComputeAppService
    {
        /// <summary>
        /// Assigned from the configuration in the constructor; Save and LoadBill each create a
        /// fresh context from it per call and dispose it when the call ends.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        /// <summary>
        /// Does the actual persistence in Save; it receives the entity wrapped together with the
        /// transaction's context.
        /// </summary>
        protected readonly IMRPComputeDomainService domainService;
        /// <summary>
        /// Supplies the default stype and the bill-code manager that Save uses to issue codes and
        /// update the code seed.
        /// </summary>
        protected BillAppUtils billAppUtils;
        protected IDogsAppService dogService;

        #region constructor

        /// <summary>
        /// Logger, defineManager and session are not declared in this class; they are read here
        /// after the base constructor has run with the same configuration.
        /// </summary>
        public MRPComputeAppService(IBillAppConfiguration configuration,
            IMRPComputeDomainService domainService) : base(configuration)
        {
            // Must be assigned before billAppUtils is built on the next lines, because the factory
            // is passed into BillAppUtils.
            this.dbFactory = configuration.DBFactory; 
            this.domainService = domainService;
            this.billAppUtils = new BillAppUtils(this.Logger, defineManager, this.dbFactory, session);
        }
        #endregion

        #region 保存

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(MRPIndexEntity input)
        {
            // One context per save; the using block disposes it on every return path, including
            // both catch blocks.
            using (IDbContext dbContext = dbFactory.Create())
            {
                // The domain save and the code-seed update both run inside this one transaction,
                // so a failure in either is undone by the catch blocks.
                dbContext.BeginTransaction();
                try
                {
                    #region 设置时间

                    // A DateTime left at its default value is treated as unset, so an unset date
                    // becomes today with the time cut to midnight.
                    if (input.BillDate == DateTime.MinValue)
                    {
                        input.BillDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd"));
                    }

                    #endregion

                    #region 如果单据号为空，重新获取单据号

                    // Only an exactly empty string triggers code generation; a code supplied by
                    // the caller is kept as it is.
                    if (input.BillCode == string.Empty)
                    {
                        // Here the date is reset to today even if the caller had set one, so the
                        // date sent to the code generator and the bill's saved date agree.
                        input.BillDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd"));
                        // The request carries the bill type, bill id and date, and names the
                        // current user as both EFullName and MakerName; DFullName and KFullName
                        // are sent empty.
                        var getM = new GetBillCodeEntity();
                        getM.BillType = input.BillType;
                        getM.BillNumberID = input.BillNumberID;
                        getM.BillDate = input.BillDate.ToString("yyyy-MM-dd");
                        getM.DFullName = string.Empty;
                        getM.EFullName = SessionManager.UserName;
                        getM.KFullName = string.Empty;
                        getM.MakerName = SessionManager.UserName;
                        getM.WFullName = input.WFullName;
                        // The SID comes from the default stype that billAppUtils returns.
                        getM.SID = billAppUtils.GetDefaultStype().SID;
                        // Asks the code manager to advance the code seed while it issues the code.
                        getM.NeedUpdateCodeSeed = true;
                        // The issued code replaces the empty one and is later handed back to the
                        // caller through MetaData.
                        input.BillCode = billAppUtils.BillCodeManager.AlwaysGetBillCode(getM);
                    }

                    #endregion

                    #region 实体外层包一层，再传递

                    // The entity is wrapped together with the open dbContext, so the domain
                    // service works within this method's transaction.
                    var domainContext = new DomainEntityContext<MRPIndexEntity>(dbContext);
                    domainContext.Entity = input;
                    // The returned result carries the bill number id that the seed step reads as
                    // BillNumberid.
                    var result = domainService.Save(domainContext);

                    #endregion

                    #region 更新单号种子

                    // The seed is updated only for a bill whose BillNumberID is 0 or less, and
                    // only when userConfig.BillCodeCreateTime is 0 or 2. For example, a new bill
                    // with BillCodeCreateTime 1 skips this block, and so does an existing bill
                    // with id 15.
                    if (input.BillNumberID <= 0 && Array.IndexOf(new[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                    {
                        // Built on dbContext, so the seed write commits or rolls back together
                        // with the bill; it records the code and date that were used and the id
                        // assigned by the domain save.
                        SaveSeedEntity seedEntity = new SaveSeedEntity(dbContext);
                        seedEntity.BillCode = input.BillCode;
                        seedEntity.BillDate = input.BillDate.ToString("yyyy-MM-dd");
                        seedEntity.BillNumberID = result.BillNumberid;
                        seedEntity.BillType = input.BillType;
                        this.billAppUtils.BillCodeManager.SaveSeed(seedEntity);
                    }

                    #endregion

                    // Commits the bill and any seed update together.
                    dbContext.Commit();

                    if (result != null)
                    {
                        // MetaData carries the bill code, which the caller needs when the code was
                        // generated above and is not yet known to it.
                        result.MetaData = input.BillCode;
                        return new BillResultOutput(result);
                    }
                    else
                    {
                        // Logs the bill code so the failed save can be traced, then returns a
                        // failed output with a fixed message.
                        this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                        return BillResultOutput.Failed("单据保存失败！");
                    }
                }
                catch (BillHandleResultException ex)
                {
                    // Domain code reports an expected rejection by throwing this exception; after
                    // rollback, its HandleResult is passed back to the caller as the output.
                    dbContext.Rollback();
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    // Logger.Error returns an exception id. When that id is non-empty it is
                    // appended to the message so the user can quote it; otherwise the message ends
                    // after the failure text.
                    string exceptionId = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                    return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty));
                }
            }
        }
        #endregion

        #region 获取详情

        /// <summary>
        /// 获取详情
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public MRPIndexEntity LoadBill(LoadBillInputDto obj)
        {
            // Read-only: one context serves all seven queries without a transaction. Every query
            // filters on the same BillNumberID and BillType, with BillType passed as its int
            // value.
            using (IDbContext dbContext = this.dbFactory.Create())
            {
                #region 获取主表信息

                // Header query. For each of kids, wids and subcontractbids, FOR XML PATH
                // concatenates the distinct ids of its child table as ',id,id', STUFF removes the
                // first character, and ISNULL gives '0' when there are none. For example, stock
                // ids 3 and 5 give ',3,5' and then '3,5', while a bill with no stock rows gives
                // '0'.
                const string sql =
                @"SELECT 
BillNumberID,BillType,BillCode,BillDate,IfSelfMade,IfSubcontract,IfBuy,IsAdjust,
ExpandLevel,AheadDay,IfUseMaterial,(ISNULL((SELECT stuff((SELECT DISTINCT ','+CAST(KID AS VARCHAR) FROM dbo.Bill_MRPStock WHERE BillNumBerID=dbo.Bill_MRPIndex.BillNumberID AND BillType=dbo.Bill_MRPIndex.BillType  FOR XML PATH('')), 1, 1, '')),'0')) AS kids,
(ISNULL((SELECT stuff((SELECT DISTINCT ','+CAST(WID AS VARCHAR) FROM dbo.Bill_MRPWorkShop WHERE BillNumBerID=dbo.Bill_MRPIndex.BillNumberID AND BillType=dbo.Bill_MRPIndex.BillType  FOR XML PATH('')), 1, 1, '')),'0')) AS wids,
(ISNULL((SELECT stuff((SELECT DISTINCT ','+CAST(SubcontractBID AS VARCHAR) FROM dbo.Bill_MRPSubcontractBID WHERE BillNumBerID=dbo.Bill_MRPIndex.BillNumberID AND BillType=dbo.Bill_MRPIndex.BillType  FOR XML PATH('')), 1, 1, '')),'0')) AS subcontractbids,
IfAccountQty,IfBuyOrderQty,
IfProductQty,IfAllotQty,IfSaleOrderQty,IfOccupyQty,IfWasteQty,IfReachDate,IfEndDate,
IfBuyOverDue,IfSaleOverDue,IfWorkShopQty,IfSubcontractQty,IfUseMaterialItem,IfSameCombine,CombineRule
FROM dbo.Bill_MRPIndex WHERE BillNumberID=@billnumberid AND BillType=@billtype";

                // When no header row matches, master keeps its default values and MRPConfig is
                // never assigned, but the detail lists below are still queried and set.
                var masterRowData = dbContext.SelectFirstRow(sql, new { billnumberid = obj.BillNumberID, billtype = (int)obj.BillType });
                MRPIndexEntity master = new MRPIndexEntity();
                if (masterRowData != null)
                {
                    // Each GetValue call reads the lower-case column name and is given a fallback
                    // value; here the fallbacks are -1 for the id and MRP_VCHTYPE for the type.
                    master.BillNumberID = masterRowData.GetValue<int>("billnumberid", -1);
                    master.BillType = masterRowData.GetValue<BillType>("billtype", BillType.MRP_VCHTYPE);
                    master.BillCode = masterRowData.GetValue<string>("billcode", string.Empty);            // 表头 - 单据号
                    // Unlike the neighbouring fields, no fallback value is passed for the date.
                    master.BillDate = masterRowData.GetValue<DateTime>("billdate");            // 表头 - 单据日期
                    master.IfSelfMade = masterRowData.GetValue<bool>("ifselfmade", false); //生产计划
                    master.IfSubcontract = masterRowData.GetValue<bool>("ifsubcontract", false); //委外计划
                    master.IfUseMaterialItem = masterRowData.GetValue<bool>("ifusematerialitem", false);
                    master.IfBuy = masterRowData.GetValue<bool>("ifbuy", false); //采购及请购需求计划
                    master.IsAdjust = masterRowData.GetValue<bool>("isadjust", false); //是否调整BOM
                    // A new config object is created on each load and filled from the header row
                    // plus the current user configuration.
                    master.MRPConfig = new MRPCostingConfig();
                    master.MRPConfig.ExpandLevel = masterRowData.GetValue<int>("expandlevel", 0); //展开层级
                    // AheadDay falls back to 1, while the other numeric settings fall back to 0.
                    master.MRPConfig.AheadDay = masterRowData.GetValue<int>("aheadday", 1);//提前天数
                    master.MRPConfig.IfUseMaterial = masterRowData.GetValue<bool>("ifusematerial", false);//是否按替代料
                    // KIDs keeps the comma-separated form built in the SQL, including '0' when the
                    // bill has no stock rows.
                    master.MRPConfig.KIDs = masterRowData.GetValue<string>("kids", "0");//计划仓库
                    // Same comma-separated form as KIDs, built from Bill_MRPSubcontractBID.
                    master.MRPConfig.SubcontractBIDs = masterRowData.GetValue<string>("subcontractbids", "0");//委外客户
                    master.MRPConfig.IfAccountQty = masterRowData.GetValue<bool>("ifaccountqty", false);//是否计入库存中的可用量
                    master.MRPConfig.IfBuyOrderQty = masterRowData.GetValue<bool>("ifbuyorderqty", false);//是否计入采购订单欠数量
                    master.MRPConfig.IfProductQty = masterRowData.GetValue<bool>("ifproductqty", false);//是否计入计划产出量
                    master.MRPConfig.IfAllotQty = masterRowData.GetValue<bool>("ifallotqty", false);//是否计入调拨中量
                    master.MRPConfig.IfSaleOrderQty = masterRowData.GetValue<bool>("ifsaleorderqty", false);//是否计入销售订单未出数量
                    master.MRPConfig.IfOccupyQty = masterRowData.GetValue<bool>("ifoccupyqty", false);//是否计入库存中预留量
                    master.MRPConfig.IfWasteQty = masterRowData.GetValue<bool>("ifwasteqty", false);//是否计入报废量
                    master.MRPConfig.IfReachDate = masterRowData.GetValue<bool>("ifreachdate", false);//是否按达成日期建议
                    master.MRPConfig.IfEndDate = masterRowData.GetValue<bool>("ifenddate", false);//是否考虑建议开工日
                    master.MRPConfig.IfBuyOverDue = masterRowData.GetValue<bool>("ifbuyoverdue", false);//采购过期是否自动更新
                    master.MRPConfig.IfSaleOverDue = masterRowData.GetValue<bool>("ifsaleoverdue", false);//销售订单
                    master.MRPConfig.IfWorkShopQty = masterRowData.GetValue<bool>("ifworkshopqty", false);//是否不分车间
                    master.MRPConfig.IfSubcontractQty = masterRowData.GetValue<bool>("ifsubcontractqty", false);//是否不分供应商
                    // The same ifusematerialitem column also fills master.IfUseMaterialItem above,
                    // so the two copies start out equal.
                    master.MRPConfig.IfUseMaterialItem = masterRowData.GetValue<bool>("ifusematerialitem", false);//按物料行次计算
                    // IfSameCombine and CombineRule are read as ints rather than bools, each
                    // defaulting to 0.
                    master.MRPConfig.IfSameCombine = masterRowData.GetValue<int>("ifsamecombine", 0);//同行有多单
                    master.MRPConfig.CombineRule = masterRowData.GetValue<int>("combinerule", 0);//合并规则
                    // Tax rate, discount and grid type are not read from the bill tables; they
                    // come from the userConfig in effect when the bill is loaded.
                    master.MRPConfig.DefaultTaxRate = userConfig.Defaulttaxrate;//税率
                    master.MRPConfig.ZekouValue = userConfig.Zekouvalue;//折扣
                    master.MRPConfig.Gridtype = userConfig.Gridtype;//单位框样式

                }
                #endregion

                #region 获取计算依据信息

                // Compute-basis query. The source bill code and date are looked up by
                // FromBillType: 300 reads Bill_OrderIndex, 700 reads Bill_SelfMadeOrderIndex and
                // 800 reads Bill_SubcontractOrderIndex; any other type yields NULL for code, date
                // and type name. Inner joins to Bas_PType and its base unit drop rows without a
                // match. The item join is a left join, so a missing item gives '', and each 'я' in
                // an item name becomes '/'.
                const string Bill_MRPComputeBillSql = @"SELECT 
A.FromBillNumberId,A.FromBillType,A.FromBillID,(CASE WHEN A.FromBillType=300 THEN (SELECT Billcode FROM dbo.Bill_OrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) 
WHEN A.FromBillType=700 THEN (SELECT Billcode FROM dbo.Bill_SelfMadeOrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) 
WHEN A.FromBillType=800 THEN (SELECT Billcode FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) END) AS FromBillCode,(CASE WHEN A.FromBillType=300 THEN (SELECT Billdate FROM dbo.Bill_OrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) 
WHEN A.FromBillType=700 THEN (SELECT Billdate FROM dbo.Bill_SelfMadeOrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) 
WHEN A.FromBillType=800 THEN (SELECT Billdate FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) END) AS FromBillDate,(CASE WHEN A.FromBillType=300 THEN '销售订单' 
WHEN A.FromBillType=700 THEN '生产计划单' 
WHEN A.FromBillType=800 THEN '委外计划单' END) AS FromBillTypeName,A.RequireDate,A.PID,P.UserCode,P.FullName,
A.ItemID, REPLACE(ISNULL(i.FullName,''),'я','/') AS ItemName,P.BaseUnitId AS UID,U.FullName AS UNIT,A.RequireQty,A.BOMType,A.Qty
FROM dbo.Bill_MRPComputeBill A 
JOIN dbo.Bas_PType P ON A.PID=P.PID
JOIN dbo.Bas_PType_Unit U ON P.BaseUnitId=U.UId
LEFT JOIN dbo.Bas_PType_Item I ON A.ItemID=I.ItemID
WHERE A.BillNumberID=@billnumberid AND A.BillType=@billtype";

                // A null result is checked before iterating. The list is assigned unconditionally,
                // so callers get an empty list rather than null when there are no rows.
                var detailData = dbContext.Select(Bill_MRPComputeBillSql, new { billnumberid = obj.BillNumberID, billtype = (int)obj.BillType });
                master.ComputeBill = new List<MRPComputeBillEntity>();
                if (detailData != null)
                {
                    foreach (var item in detailData)
                    {
                        // Each row is converted with ToEntity and appended in the order the query
                        // returns it.
                        master.ComputeBill.Add(item.ToEntity<MRPComputeBillEntity>());
                    }
                }

                #endregion

                #region 获取需求计划表身信息

                // Report-line query. levelname is Level+1 followed by '级', so level 0 shows as
                // '1级' and level 2 as '3级'. Priority is always 0 and RequireDate always NULL in
                // this result. The material joins are left joins, so a line without a MaterialPID
                // gets '' for both material code and name.
                const string Bill_MRPReportBillSql = @"SELECT 
A.FromBillNumberId,A.FromBillType,A.FromBillID,(CASE WHEN A.FromBillType=300 THEN (SELECT Billcode FROM dbo.Bill_OrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) 
WHEN A.FromBillType=700 THEN (SELECT Billcode FROM dbo.Bill_SelfMadeOrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) 
WHEN A.FromBillType=800 THEN (SELECT Billcode FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) END) AS FromBillCode,
A.BOMID,A.BOMType,A.Level,CAST((a.level+1) AS NVARCHAR)+'级' AS levelname,A.LossRate,A.PID,P.UserCode,P.FullName,A.IsReplace,0 AS Priority,A.ItemID,REPLACE(ISNULL(i.FullName,''),'я','/') AS ItemName,P.BaseUnitId AS UID,U.FullName AS UNIT,
A.Qty,A.AvailableQty,A.AccountQty,A.WorkShopQty,A.SubcontractQty,A.RequireQty,A.BuyOrderQty,A.ProductQty,A.AllotQty,A.SaleOrderQty,A.OccupyQty,A.WasteQty,A.MaterialPID,ISNULL(M.UserCode,'') AS MaterialUserCode,
ISNULL(M.FullName,'') AS MaterialFullName,A.MaterialQty,A.ParDetailID,A.DetailID,NULL AS RequireDate
FROM dbo.Bill_MRPReportBill A
JOIN dbo.Bas_PType P ON A.PID=P.PID
JOIN dbo.Bas_PType_Unit U ON P.BaseUnitId=U.UId
LEFT JOIN dbo.Bas_PType_Item I ON A.ItemID=I.ItemID
LEFT JOIN dbo.Bas_PType M ON A.MaterialPID=M.PID
WHERE A.BillNumberID=@billnumberid AND A.BillType=@billtype";
                var reportBillData = dbContext.Select(Bill_MRPReportBillSql, new { billnumberid = obj.BillNumberID, billtype = (int)obj.BillType });
                // Set before the null check, the same way as ComputeBill.
                master.ReportBill = new List<MRPReportBillEntity>();
                if (reportBillData != null)
                {
                    foreach (var item in reportBillData)
                    {
                        master.ReportBill.Add(item.ToEntity<MRPReportBillEntity>());
                    }
                }

                #endregion

                #region 获取需求计划表BOM调整 身信息

                // Same shape as the report query but reads Bill_MRPAdjustBOM. It adds MinBuyQty
                // from the price row of the product's base unit (NULL when there is no such row)
                // and returns the base unit id twice, as UID and as MUID.
                const string bill_MRPAdjustBomSql = @"SELECT 
A.FromBillNumberId,A.FromBillType,A.FromBillID,(CASE WHEN A.FromBillType=300 THEN (SELECT Billcode FROM dbo.Bill_OrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) 
WHEN A.FromBillType=700 THEN (SELECT Billcode FROM dbo.Bill_SelfMadeOrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) 
WHEN A.FromBillType=800 THEN (SELECT Billcode FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) END) AS FromBillCode,
A.BOMID,A.BOMType,A.Level,CAST((a.level+1) AS NVARCHAR)+'级' AS levelname,A.LossRate,A.PID,P.UserCode,P.FullName,A.IsReplace,0 AS Priority,A.ItemID,REPLACE(ISNULL(i.FullName,''),'я','/') AS ItemName,P.BaseUnitId AS UID,U.FullName AS UNIT,
A.Qty,A.AvailableQty,A.AccountQty,A.WorkShopQty,A.SubcontractQty,A.RequireQty,A.BuyOrderQty,A.ProductQty,A.AllotQty,A.SaleOrderQty,A.OccupyQty,A.WasteQty,A.MaterialPID,ISNULL(M.UserCode,'') AS MaterialUserCode,
ISNULL(M.FullName,'') AS MaterialFullName,A.MaterialQty,A.ParDetailID,A.DetailID,NULL AS RequireDate,pp.MinBuyQty,U.UID,U.UID MUID
FROM dbo.Bill_MRPAdjustBOM A
JOIN dbo.Bas_PType P ON A.PID=P.PID
JOIN dbo.Bas_PType_Unit U ON P.BaseUnitId=U.UId
LEFT JOIN dbo.Bas_PType_Item I ON A.ItemID=I.ItemID
LEFT JOIN dbo.Bas_PType M ON A.MaterialPID=M.PID
LEFT JOIN dbo.Bas_PType_Price pp ON p.PID=pp.PID AND p.BaseUnitID=pp.UID
WHERE A.BillNumberID=@billnumberid AND A.BillType=@billtype";
                var adjustBillData = dbContext.Select(bill_MRPAdjustBomSql, new { billnumberid = obj.BillNumberID, billtype = (int)obj.BillType });
                // Each adjustment row becomes an MRPAdjustBOMEntity; the list is empty rather than
                // null when there are none.
                master.AdjustBill = new List<MRPAdjustBOMEntity>();
                if (adjustBillData != null)
                {
                    foreach (var item in adjustBillData)
                    {
                        master.AdjustBill.Add(item.ToEntity<MRPAdjustBOMEntity>());
                    }
                }

                #endregion

                #region 获取自制产品明细

                // Self-made query. FromBillNumberId and FromBillType hold comma-separated lists;
                // dbo.f_splitAN splits each one, and the parts are paired on their ID column. Each
                // pair is matched against the union of the three order index tables, and the
                // matched codes are joined with commas. FOR XML with TYPE and
                // .value('.','NVARCHAR(MAX)') keeps characters such as & unescaped, and STUFF
                // strips the leading comma. For example, ids '12,15' with types '300,700' look up
                // bill 12 of type 300 and bill 15 of type 700.
                const string bill_MRPSelfMadeSql = @"SELECT A.ID,A.BillNumberID,A.BillType,A.MaterialPID,ISNULL(M.UserCode,'') AS MaterialUserCode,ISNULL(M.FullName,'') AS MaterialFullName,
A.ItemID,REPLACE(ISNULL(i.FullName,''),'я','/') AS ItemName,A.UpMaterialPID,ISNULL(UM.UserCode,'') AS UpMaterialUserCode,ISNULL(UM.FullName,'') AS UpMaterialFullName,
A.PID,ISNULL(P.UserCode,'') AS UserCode,ISNULL(P.FullName,'') AS FullName,A.BOMID,A.BOMType,A.AccountQty,A.WorkShopQty,A.SubcontractQty,A.RequireQty,A.Qty,A.RequireDate,A.StartDate,A.EndDate,
A.WID,ISNULL(W.UserCode,'') AS WUserCode,ISNULL(W.FullName,'') AS WFullName,A.ReachQty,ISNULL(R.ReachBillType,0) AS ReachBillType,ISNULL(R.ReachBillNumberID,0) AS ReachBillNumberID,
ISNULL((SELECT BillCode FROM dbo.Bill_SelfMadeOrderIndex WHERE BillNumberId=R.ReachBillNumberID AND BillType=R.ReachBillType),'') AS ReachBillCode,M.BaseUnitId AS UID,U.FullName AS UNIT,A.IsAdjust,
A.FromBillNumberId,A.FromBillType,A.FromBillID,

STUFF(( SELECT ','+Billcode FROM ( (SELECT A1.a BILLNUMBERID,A2.A BILLTYPE FROM dbo.f_splitAN(A.FromBillNumberId,',') A1 INNER JOIN dbo.f_splitAN(A.FromBillType,',') A2 ON A1.ID = A2.ID )) A
INNER JOIN (
	SELECT BillNumberId,Billtype,Billcode From Bill_OrderIndex
	UNION ALL 
	SELECT BillNumberId,Billtype,Billcode From Bill_SelfMadeOrderIndex
	UNION ALL 
	SELECT BillNumberId,Billtype,Billcode From Bill_SubcontractOrderIndex
) B ON A.BILLNUMBERID = B.BillNumberId AND A.BillType = B.BILLTYPE
 FOR XML PATH(''),TYPE ).value('.','NVARCHAR(MAX)'),1,1,'') FromBillCode

,
--(CASE WHEN A.FromBillType=300 THEN (SELECT Billcode FROM dbo.Bill_OrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) 
--WHEN A.FromBillType=700 THEN (SELECT Billcode FROM dbo.Bill_SelfMadeOrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) 
--WHEN A.FromBillType=800 THEN (SELECT Billcode FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) END) AS FromBillCode,

A.IsGenerate,A.ParDetailID,A.DetailID,A.Level,A.Remarks,
(SELECT UnitRate FROM Bas_PType_Price x WHERE x.PID=A.MaterialPID AND x.UID=M.SaleUnitId) SaleUnitRate,
(SELECT UnitRate FROM Bas_PType_Price x WHERE x.PID=A.MaterialPID AND x.UID=M.BuyUnitId) BuyUnitRate,
(SELECT UnitRate FROM Bas_PType_Price x WHERE x.PID=A.MaterialPID AND x.UID=M.StockUnitId) StockUnitRate,
(SELECT MinBuyQty FROM Bas_PType_Price x WHERE x.PID=A.MaterialPID AND x.UID=M.SaleUnitId) SaleUnitMinBuyQty,
(SELECT MinBuyQty FROM Bas_PType_Price x WHERE x.PID=A.MaterialPID AND x.UID=M.BuyUnitId) BuyUnitMinBuyQty,
(SELECT MinBuyQty FROM Bas_PType_Price x WHERE x.PID=A.MaterialPID AND x.UID=M.StockUnitId) StockUnitMinBuyQty,
A.ShowOrder
FROM dbo.Bill_MRPSelfMade A
JOIN dbo.Bas_PType M ON A.MaterialPID=M.PID
JOIN dbo.Bas_PType_Unit U ON M.BaseUnitId=U.UId
LEFT JOIN dbo.Bas_PType_Item I ON A.ItemID=I.ItemID
LEFT JOIN dbo.Bas_PType UM ON A.UpMaterialPID=UM.PID
LEFT JOIN dbo.Bas_PType P ON A.PID=P.PID
LEFT JOIN dbo.Bas_Workshop W ON A.WID=W.WID
LEFT JOIN (SELECT DISTINCT MRPBillNumberID,MRPBillType,MRPSuggestionID,MRPSuggestionType,ReachBillType,ReachBillNumberID FROM  Bill_MRPBills_Relation) R ON A.BillNumberID=R.MRPBillNumberID AND A.BillType=R.MRPBillType AND A.ID=R.MRPSuggestionID AND R.MRPSuggestionType=1
WHERE A.BillNumberID=@billnumberid AND A.BillType=@billtype
ORDER BY A.ShowOrder
";

                // Rows come back in ShowOrder order. The relation join keeps only
                // MRPSuggestionType 1; when there is no match, ReachBillType and ReachBillNumberID
                // become 0 and ReachBillCode ''. Each unit-rate and MinBuyQty subquery gives NULL
                // when the material has no price row for that unit.
                var selfMadeData = dbContext.Select(bill_MRPSelfMadeSql, new { billnumberid = obj.BillNumberID, billtype = (int)obj.BillType });
                // Filled in ShowOrder order, so the list order matches the saved display order.
                master.SelfMadeBill = new List<MRPSelfMadeEntity>();
                if (selfMadeData != null)
                {
                    foreach (var item in selfMadeData)
                    {
                        master.SelfMadeBill.Add(item.ToEntity<MRPSelfMadeEntity>());
                    }
                }

                #endregion

                #region 获取委外产品明细

                // Subcontract query, built like the self-made one but keyed on PID and UpPID, with
                // the Bas_BType partner exposed as WorkBID, WorkBUserCode and WorkBFullName. The
                // relation join is limited to MRPSuggestionType 2, and the reach code comes only
                // from Bill_SubcontractOrderIndex. DISTINCT removes exact duplicate relation rows,
                // but a line linked to several reach bills still appears once per distinct link.
                const string bill_MRPSubcontractSql = @" SELECT A.ID,A.BillNumberID,A.BillType,A.PID,ISNULL(M.UserCode,'') AS UserCode,ISNULL(M.FullName,'') AS FullName,
A.ItemID,REPLACE(ISNULL(i.FullName,''),'я','/') AS ItemName,A.UpPID AS UpMaterialPID,ISNULL(UM.UserCode,'') AS UpMaterialUserCode,ISNULL(UM.FullName,'') AS UpMaterialFullName,
A.BOMID,A.BOMType,A.AccountQty,A.WorkShopQty,A.SubcontractQty,A.RequireQty,A.Qty,A.RequireDate,A.StartDate,A.EndDate,
A.BID AS WorkBID,ISNULL(B.UserCode,'') AS WorkBUserCode,ISNULL(B.FullName,'') AS WorkBFullName,A.ReachQty,ISNULL(R.ReachBillType,0) AS ReachBillType,ISNULL(R.ReachBillNumberID,0) AS ReachBillNumberID,
ISNULL((SELECT BillCode FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberId=R.ReachBillNumberID AND BillType=R.ReachBillType),'') AS ReachBillCode,M.BaseUnitId AS UID,U.FullName AS UNIT,A.IsAdjust,A.CID,
A.Price,A.NPrice,A.Total,A.Ntotal,A.Tax,
A.FromBillNumberId,A.FromBillType,A.FromBillID,

STUFF(( SELECT ','+Billcode FROM ( (SELECT A1.a BILLNUMBERID,A2.A BILLTYPE FROM dbo.f_splitAN(A.FromBillNumberId,',') A1 INNER JOIN dbo.f_splitAN(A.FromBillType,',') A2 ON A1.ID = A2.ID )) A
INNER JOIN (
	SELECT BillNumberId,Billtype,Billcode From Bill_OrderIndex
	UNION ALL 
	SELECT BillNumberId,Billtype,Billcode From Bill_SelfMadeOrderIndex
	UNION ALL 
	SELECT BillNumberId,Billtype,Billcode From Bill_SubcontractOrderIndex
) B ON A.BILLNUMBERID = B.BillNumberId AND A.BillType = B.BILLTYPE
 FOR XML PATH(''),TYPE ).value('.','NVARCHAR(MAX)'),1,1,'') FromBillCode,

A.IsGenerate,A.ParDetailID,A.DetailID,A.Level,A.Remarks,
(SELECT UnitRate FROM Bas_PType_Price x WHERE x.PID=A.PID AND x.UID=M.SaleUnitId) SaleUnitRate,
(SELECT UnitRate FROM Bas_PType_Price x WHERE x.PID=A.PID AND x.UID=M.BuyUnitId) BuyUnitRate,
(SELECT UnitRate FROM Bas_PType_Price x WHERE x.PID=A.PID AND x.UID=M.StockUnitId) StockUnitRate,
(SELECT MinBuyQty FROM Bas_PType_Price x WHERE x.PID=A.PID AND x.UID=M.SaleUnitId) SaleUnitMinBuyQty,
(SELECT MinBuyQty FROM Bas_PType_Price x WHERE x.PID=A.PID AND x.UID=M.BuyUnitId) BuyUnitMinBuyQty,
(SELECT MinBuyQty FROM Bas_PType_Price x WHERE x.PID=A.PID AND x.UID=M.StockUnitId) StockUnitMinBuyQty,
A.ShowOrder
FROM dbo.Bill_MRPSubcontract A
JOIN dbo.Bas_PType M ON A.PID=M.PID
JOIN dbo.Bas_PType_Unit U ON M.BaseUnitId=U.UId
LEFT JOIN dbo.Bas_PType_Item I ON A.ItemID=I.ItemID
LEFT JOIN dbo.Bas_PType UM ON A.UpPID=UM.PID
LEFT JOIN dbo.Bas_BType B ON A.BID=B.BID
LEFT JOIN (SELECT DISTINCT MRPBillNumberID,MRPBillType,MRPSuggestionID,MRPSuggestionType,ReachBillType,ReachBillNumberID FROM  Bill_MRPBills_Relation) R ON A.BillNumberID=R.MRPBillNumberID AND A.BillType=R.MRPBillType AND A.ID=R.MRPSuggestionID AND R.MRPSuggestionType=2
WHERE A.BillNumberID=@billnumberid AND A.BillType=@billtype
ORDER BY A.ShowOrder
";

                var subcontractData = dbContext.Select(bill_MRPSubcontractSql, new { billnumberid = obj.BillNumberID, billtype = (int)obj.BillType });
                // Same empty-then-append pattern as the other detail lists.
                master.SubcontractBill = new List<MRPSubcontractEntity>();
                if (subcontractData != null)
                {
                    foreach (var item in subcontractData)
                    {
                        master.SubcontractBill.Add(item.ToEntity<MRPSubcontractEntity>());
                    }
                }

                #endregion

                #region 获取采购需求计划明细

                // Buy query. ReachBillCode is chosen by ReachBillType: 301 reads Bill_OrderIndex,
                // 34 reads Bill_BuyIndex and 204 reads Bill_RequestIndex; any other type gives ''.
                // The relation join accepts MRPSuggestionType 3 or 4. MUnit, MinBuyQty and
                // RateType come from the line's own unit MUID rather than the base unit, and the
                // inner join on MU drops any line whose MUID is not in Bas_PType_Unit.
                const string bill_MRPBuySql = @"SELECT A.ID,A.BillNumberID,A.BillType,A.PID,ISNULL(M.UserCode,'') AS UserCode,ISNULL(M.FullName,'') AS FullName,
A.ItemID,REPLACE(ISNULL(i.FullName,''),'я','/') AS ItemName,MU.FullName MUnit,pp.MinBuyQty,
A.BOMID,A.BOMType,A.AccountQty,A.WorkShopQty,A.SubcontractQty,A.RequireQty,A.RequireMQty,A.Qty,A.MQty,A.RequireDate,A.StartDate,
A.BID,ISNULL(B.UserCode,'') AS BUserCode,ISNULL(B.FullName,'') AS BFullName,A.KID,ISNULL(K.UserCode,'') AS KUserCode,ISNULL(K.FullName,'') AS KFullName,A.ReachQty,ISNULL(R.ReachBillType,0) AS ReachBillType,ISNULL(R.ReachBillNumberID,0) AS ReachBillNumberID,
ISNULL(CASE WHEN R.ReachBillType=301 THEN (SELECT BillCode FROM dbo.Bill_OrderIndex WHERE BillNumberId=R.ReachBillNumberID AND BillType=R.ReachBillType) WHEN R.ReachBillType=34 THEN (SELECT BillCode FROM dbo.Bill_BuyIndex WHERE BillNumberId=R.ReachBillNumberID AND BillType=R.ReachBillType) WHEN R.ReachBillType=204 THEN (SELECT BillCode FROM dbo.Bill_RequestIndex WHERE BillNumberId=R.ReachBillNumberID AND BillType=R.ReachBillType) END,'') AS ReachBillCode,M.BaseUnitId AS UID,U.FullName AS UNIT,A.IsAdjust,A.CID,
A.Price,A.NPrice,A.Total,A.Ntotal,A.MPrice,A.NMPrice,A.Tax,A.Discount,
A.DiscountPrice,A.MDiscountPrice,A.NDiscountPrice,A.NMDiscountPrice,A.DiscountTotal,A.NDiscountTotal,
A.TaxPrice,A.MTaxPrice,A.NMTaxPrice,a.TaxTotal,a.NTaxPrice,a.MTaxPrice,a.NMTaxPrice,a.NTaxTotal,
A.TaxMoney,A.NTaxMoney,A.PriceSource,
A.FromBillNumberId,A.FromBillType,A.FromBillID,


STUFF(( SELECT ','+Billcode FROM ( (SELECT A1.a BILLNUMBERID,A2.A BILLTYPE FROM dbo.f_splitAN(A.FromBillNumberId,',') A1 INNER JOIN dbo.f_splitAN(A.FromBillType,',') A2 ON A1.ID = A2.ID )) A
INNER JOIN (
	SELECT BillNumberId,Billtype,Billcode From Bill_OrderIndex
	UNION ALL 
	SELECT BillNumberId,Billtype,Billcode From Bill_SelfMadeOrderIndex
	UNION ALL 
	SELECT BillNumberId,Billtype,Billcode From Bill_SubcontractOrderIndex
) B ON A.BILLNUMBERID = B.BillNumberId AND A.BillType = B.BILLTYPE
 FOR XML PATH(''),TYPE ).value('.','NVARCHAR(MAX)'),1,1,'') FromBillCode,

--(CASE WHEN A.FromBillType=300 THEN (SELECT Billcode FROM dbo.Bill_OrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) 
--WHEN A.FromBillType=700 THEN (SELECT Billcode FROM dbo.Bill_SelfMadeOrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) 
--WHEN A.FromBillType=800 THEN (SELECT Billcode FROM dbo.Bill_SubcontractOrderIndex WHERE BillNumberId=A.FromBillNumberId AND Billtype=A.FromBillType) END) AS FromBillCode,


A.IsGenerate,A.ParDetailID,A.DetailID,A.Level,A.Remarks,A.MUnitRate,A.MUID,pp.RateType,
(SELECT UnitRate FROM Bas_PType_Price x WHERE x.PID=A.PID AND x.UID=M.SaleUnitId) SaleUnitRate,
(SELECT UnitRate FROM Bas_PType_Price x WHERE x.PID=A.PID AND x.UID=M.BuyUnitId) BuyUnitRate,
(SELECT UnitRate FROM Bas_PType_Price x WHERE x.PID=A.PID AND x.UID=M.StockUnitId) StockUnitRate,
(SELECT MinBuyQty FROM Bas_PType_Price x WHERE x.PID=A.PID AND x.UID=M.SaleUnitId) SaleUnitMinBuyQty,
(SELECT MinBuyQty FROM Bas_PType_Price x WHERE x.PID=A.PID AND x.UID=M.BuyUnitId) BuyUnitMinBuyQty,
(SELECT MinBuyQty FROM Bas_PType_Price x WHERE x.PID=A.PID AND x.UID=M.StockUnitId) StockUnitMinBuyQty,
A.ShowOrder
FROM dbo.Bill_MRPBuy A
JOIN dbo.Bas_PType M ON A.PID=M.PID
JOIN dbo.Bas_PType_Unit U ON M.BaseUnitId=U.UId
JOIN dbo.Bas_PType_Unit MU ON A.MUID=MU.UID
LEFT JOIN dbo.Bas_PType_Price pp ON A.PID=pp.PID AND pp.UID=A.MUID
LEFT JOIN dbo.Bas_PType_Item I ON A.ItemID=I.ItemID
LEFT JOIN dbo.Bas_BType B ON A.BID=B.BID
LEFT JOIN dbo.Bas_Stock K ON A.KID=K.KID
LEFT JOIN (SELECT DISTINCT MRPBillNumberID,MRPBillType,MRPSuggestionID,MRPSuggestionType,ReachBillType,ReachBillNumberID FROM  Bill_MRPBills_Relation) R ON A.BillNumberID=R.MRPBillNumberID AND A.BillType=R.MRPBillType AND A.ID=R.MRPSuggestionID AND R.MRPSuggestionType in(3,4)
WHERE A.BillNumberID=@billnumberid AND A.BillType=@billtype
ORDER BY A.ShowOrder
";

                var buyData = dbContext.Select(bill_MRPBuySql, new { billnumberid = obj.BillNumberID, billtype = (int)obj.BillType });
                // Rows are appended in ShowOrder order, and the list is empty rather than null
                // when there are none.
                master.BuyBill = new List<MRPBuyEntity>();
                if (buyData != null)
                {
                    foreach (var item in buyData)
                    {
                        master.BuyBill.Add(item.ToEntity<MRPBuyEntity>());
                    }
                }

                #endregion
                // Returned even when the header row was missing; in that case only the six detail
                // lists are filled and the header fields keep the MRPIndexEntity defaults.
                return master;
            }
        }

        #endregion

    }
}
