/*
 * Relays bill, audit, base-data and settings requests to a remote API. Each public method converts
 * its loosely typed request with ConvertObject, copies named fields into a typed request model and
 * hands that model to one of two base-class senders, returning the sender's string result
 * unchanged. mainbill and mainbillindex go through InvokeJsonHanlder with only an endpoint name,
 * while every other method goes through InvokeXMLHanlder and also passes SourceType["SourceType"]
 * from the base class. No method checks its input first, so every key read with a plain ToString()
 * is a required key of the request.
 */
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json.Linq;

namespace TelriDor.VelraLia.Invoker.RALMEVEL
{
    /// <summary>
    /// The class declares no fields, so nothing carries over between calls except the base-class
    /// members the methods reach, such as SourceType and the send helpers.
    /// </summary>
    public class WLTWMSApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// 单据提交（新增/修改/删除/保存）
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public string mainbill(object req)
        {
            // The converted request is read by string keys, and nested values use a second
            // indexer, so BillData must itself be an object holding every key read below.
            var jObject = ConvertObject(req);
            // This endpoint name is kept in a local and reaches InvokeJsonHanlder unchanged; the
            // other methods pass their names inline.
            string apiUrl = "mainbill";
            // Every scalar, header or BillData, is copied as text through ToString(), so numbers,
            // flags and dates reach the model in the form the request held them, and nothing is
            // parsed or range-checked here. The two nested collections are handled differently:
            // their tokens are turned into JSON text and given to the static To_ converters, which
            // build the typed batch and product detail lists.
            var data = new Dto.Input.MainBill.SubmitBillReqData()
            {
                SourceType = jObject["SourceType"].ToString(),
                GraspUserID = jObject["GraspUserID"].ToString(),
                BillType = jObject["BillType"].ToString(),
                BillNumberID = jObject["BillNumberID"].ToString(),
                GraspBillID = jObject["GraspBillID"].ToString(),
                BillAction = jObject["BillAction"].ToString(),
                GraspBillUrl = jObject["GraspBillUrl"].ToString(),
                BillFinish = jObject["BillFinish"].ToString(),
                BillData = new Dto.Input.MainBill.SubmitBillDataList()
                {
                    GraspOrderID = jObject["BillData"]["GraspOrderID"].ToString(),
                    UploadTime = jObject["BillData"]["UploadTime"].ToString(),
                    BillDate = jObject["BillData"]["BillDate"].ToString(),
                    BillNo = jObject["BillData"]["BillNo"].ToString(),
                    ContainerNo = jObject["BillData"]["ContainerNo"].ToString(),
                    GoodsNameText = jObject["BillData"]["GoodsNameText"].ToString(),
                    GoodsEn = jObject["BillData"]["GoodsEn"].ToString(),
                    GoodsEnh = jObject["BillData"]["GoodsEnh"].ToString(),
                    GoodsENName = jObject["BillData"]["GoodsENName"].ToString(),
                    GoodsEF = jObject["BillData"]["GoodsEF"].ToString(),
                    GoodsENHB = jObject["BillData"]["GoodsENHB"].ToString(),

                    GoodsCNSH = jObject["BillData"]["GoodsCNSH"].ToString(),
                    GoodsENSH = jObject["BillData"]["GoodsENSH"].ToString(),
                    GoodsSHBZ = jObject["BillData"]["GoodsSHBZ"].ToString(),
                    GoodsCNYS = jObject["BillData"]["GoodsCNYS"].ToString(),
                    GoodsENYS = jObject["BillData"]["GoodsENYS"].ToString(),
                    GoodsYSBZ = jObject["BillData"]["GoodsYSBZ"].ToString(),
                    GoodsCNCS = jObject["BillData"]["GoodsCNCS"].ToString(),
                    GoodsENCS = jObject["BillData"]["GoodsENCS"].ToString(),
                    GoodsCSBZ = jObject["BillData"]["GoodsCSBZ"].ToString(),
                    GoodsCNZC = jObject["BillData"]["GoodsCNZC"].ToString(),
                    GoodsENZC = jObject["BillData"]["GoodsENZC"].ToString(),
                    GoodsZCBZ = jObject["BillData"]["GoodsZCBZ"].ToString(),
                    GoodsPEN = jObject["BillData"]["GoodsPEN"].ToString(),
                    COID = jObject["BillData"]["COID"].ToString(),
                    CtNoRem = jObject["BillData"]["CtNoRem"].ToString(),
                    MachineNO = jObject["BillData"]["MachineNO"].ToString(),
                    EnWeightType = jObject["BillData"]["EnWeightType"].ToString(),
                    NetWeight = jObject["BillData"]["NetWeight"].ToString(),
                    GrossWeight = jObject["BillData"]["GrossWeight"].ToString(),
                    PackName = jObject["BillData"]["PackName"].ToString(),
                    SwiftCode = jObject["BillData"]["SwiftCode"].ToString(),
                    COLetter = jObject["BillData"]["COLetter"].ToString(),
                    BCNO = jObject["BillData"]["BCNO"].ToString(),
                    PackCount = jObject["BillData"]["PackCount"].ToString(),
                    PackUnit = jObject["BillData"]["PackUnit"].ToString(),
                    Weight = jObject["BillData"]["Weight"].ToString(),
                    tBillType = jObject["BillData"]["tBillType"].ToString(),
                    FarmName = jObject["BillData"]["FarmName"].ToString(),
                    BuyUserName = jObject["BillData"]["BuyUserName"].ToString(),
                    TypeID = jObject["BillData"]["TypeID"].ToString(),
                    BrandID = jObject["BillData"]["BrandID"].ToString(),
                    StockUnit = jObject["BillData"]["StockUnit"].ToString(),
                    ItemUnitSmall = jObject["BillData"]["ItemUnitSmall"].ToString(),
                    OrderQTYSmall = jObject["BillData"]["OrderQTYSmall"].ToString(),
                    ReasonID = jObject["BillData"]["ReasonID"].ToString(),
                    BadReasonID = jObject["BillData"]["BadReasonID"].ToString(),
                    MoveDate = jObject["BillData"]["MoveDate"].ToString(),
                    TakeDate = jObject["BillData"]["TakeDate"].ToString(),
                    HandOverTime = jObject["BillData"]["HandOverTime"].ToString(),
                    CarNumber = jObject["BillData"]["CarNumber"].ToString(),
                    DriverName = jObject["BillData"]["DriverName"].ToString(),
                    DriverLicense = jObject["BillData"]["DriverLicense"].ToString(),
                    DriverPhone = jObject["BillData"]["DriverPhone"].ToString(),
                    AuditMan = jObject["BillData"]["AuditMan"].ToString(),
                    StockerMan = jObject["BillData"]["StockerMan"].ToString(),
                    AccTelMan = jObject["BillData"]["AccTelMan"].ToString(),// 业务员名称
                    AccTelManNo = jObject["BillData"]["AccTelManNo"].ToString(),// 业务员工号
                    EmployeeID = jObject["BillData"]["EmployeeID"].ToString(),
                    JinNumber = jObject["BillData"]["JinNumber"].ToString(),

                    BFLabel = jObject["BillData"]["BFLabel"].ToString(),// 箱数
                    BQuantity = jObject["BillData"]["BQuantity"].ToString(),// 件数

                    PriceKG = jObject["BillData"]["PriceKG"].ToString(),

                    FinanceRemark = jObject["BillData"]["FinanceRemark"].ToString(),// 批次号备注

                    KeySeverRemark = jObject["BillData"]["KeySeverRemark"].ToString(),// 关务备注
                    MarketingRemark = jObject["BillData"]["MarketingRemark"].ToString(),// 文控备注
                    PurchaseRemark = jObject["BillData"]["PurchaseRemark"].ToString(),// 品名推广备注
                    SalesRemark = jObject["BillData"]["SalesRemark"].ToString(),// 业务备注
                    FinanceRemarkFinish = jObject["BillData"]["FinanceRemarkFinish"].ToString(),// 批次号备注完成状态
                    KeySeverRemarkFinish = jObject["BillData"]["KeySeverRemarkFinish"].ToString(),// 关务备注完成状态
                    MarketingRemarkFinish = jObject["BillData"]["MarketingRemarkFinish"].ToString(),// 文控备注完成状态
                    SalesRemarkFinish = jObject["BillData"]["SalesRemarkFinish"].ToString(),// 业务备注完成状态
                    PurchaseRemarkFinish = jObject["BillData"]["PurchaseRemarkFinish"].ToString(),// 品名推广备注完成状态
                    FinanceRemarker = jObject["BillData"]["FinanceRemarker"].ToString(),// 批次号备注人
                    KeySeverRemarker = jObject["BillData"]["KeySeverRemarker"].ToString(),// 关务备注人
                    MarketingRemarker = jObject["BillData"]["MarketingRemarker"].ToString(),// 文控备注人
                    PurchaseRemarker = jObject["BillData"]["PurchaseRemarker"].ToString(),// 品名推广备注人
                    SalesRemarker = jObject["BillData"]["SalesRemarker"].ToString(),// 业务备注人


                    BillFinanceBatchNoBillDetailData = _tterpdto.Input.Bill_PoBill_BatchDetailInputData.To_BillFinanceBatchNoBillDetailData(jObject["BillData"]["BillFinanceBatchNoBillDetailData"].ToString()),
                    products = _tterpdto.Input.Bill_PoBill_DetailInputData.To_ProductBillDetailData(jObject["BillData"]["products"].ToString())
                }
            };
            // The model goes out through the JSON sender with the endpoint name alone; unlike the
            // XML-routed methods, no source-type value is passed.
            return InvokeJsonHanlder(apiUrl, data);
        }

        /// <summary>
        /// 单据单号获取
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public string getbillcode(object req)
        {
            // Only four header keys are read for a bill-number request; BillData and any other
            // keys in the request are ignored.
            var jObject = ConvertObject(req);
            // GraspBillID, BillAction and the other submit fields are not part of this model, so
            // the request needs only SourceType, GraspUserID, BillType and BillNumberID.
            var data = new Dto.Input.MainBill.GetBillCodeReqData()
            {
                SourceType = jObject["SourceType"].ToString(),
                GraspUserID = jObject["GraspUserID"].ToString(),
                BillType = jObject["BillType"].ToString(),
                BillNumberID = jObject["BillNumberID"].ToString(),
            };
            // The third argument is the base class's SourceType["SourceType"], not the SourceType
            // string copied from the request into the model just above; the two can differ.
            return InvokeXMLHanlder("getbillcode", data, SourceType["SourceType"]);
        }

        /// <summary>
        /// 出库与入库交接
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public string handover(object req)
        {
            // The header keys match mainbill, except that HBillFormCode is read in place of
            // BillAction.
            var jObject = ConvertObject(req);
            // BillData is the one optional input here: the ?. turns a missing BillData into null.
            // A present BillData is forwarded as its text form without being split into typed
            // fields as mainbill does, so an object arrives as JSON text.
            var data = new Dto.Input.MainBill.SubmitHandOverData()
            {
                SourceType = jObject["SourceType"].ToString(),
                GraspUserID = jObject["GraspUserID"].ToString(),
                BillType = jObject["BillType"].ToString(),
                BillNumberID = jObject["BillNumberID"].ToString(),
                GraspBillID = jObject["GraspBillID"].ToString(),
                HBillFormCode = jObject["HBillFormCode"].ToString(),
                GraspBillUrl = jObject["GraspBillUrl"].ToString(),
                BillFinish = jObject["BillFinish"].ToString(),
                BillData = jObject["BillData"]?.ToString(),
            };
            // Sent through the XML path with the same base-class source type as getbillcode.
            return InvokeXMLHanlder("handover", data, SourceType["SourceType"]);
        }

        /// <summary>
        /// 自制生效提交
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public string mainbillindex(object req)
        {
            // mainbillindex reads three blocks from the request. BillData holds the hand-over
            // bill, TTERPData holds the two detail lists as JSON, and multiHandoverList holds an
            // array of multi-handover rows; top-level keys supply the header and UploadTime.
            var jObject = ConvertObject(req);
            // hand_bill is the raw BillData token. Its HandoverDate must have a value, because the
            // mapping below unwraps it with .Value and formats it as yyyy-MM-dd HH:mm:ss.
            var hand_bill = jObject["BillData"];
            // tterp_bill supplies only BillFinanceBatchNoBillDetailData and products, each read as
            // JSON text at the end of the mapping, so both keys are required in TTERPData.
            var tterp_bill = jObject["TTERPData"];
            // BillData is serialized back to JSON and deserialized into the save DTO, a round trip
            // that turns the untyped token into typed properties matched by name. A null BillData
            // gives a null bill, so BillData is required for the mapping below to run.
            var bill = Newtonsoft.Json.JsonConvert.DeserializeObject<Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save.SelfMadeHandOverBillIndex_SaveDto>(Newtonsoft.Json.JsonConvert.SerializeObject(hand_bill));
            // The as-cast gives null when the key is missing or its value is not an array, so a
            // malformed list does not throw here.
            var tterp_multihandover = jObject["multiHandoverList"] as JArray;
            // Same round trip as for BillData, this time into a list of multi-handover entities. A
            // null array from the line above serializes as "null" and comes back as a null list,
            // not an empty one, before it reaches the To_..._EntityData converter.
            var multiHandoverList = Newtonsoft.Json.JsonConvert.DeserializeObject< List<Web.Manufacture.Core.Entitys.Bill_SelfMadeHandOverBill_MultiHandOver_Entity>>(Newtonsoft.Json.JsonConvert.SerializeObject(tterp_multihandover));
            // Header fields come from top-level keys as in mainbill, but BillData is built from
            // the typed bill, so values are renamed on the way and some feed several targets.
            // EnStock and EngSpec both take ENName, NetWeight, OrderQTY and RealQty all take
            // Quantity, and GrossWeight takes NetRate. Values read with ?. and ?? "" become empty
            // strings when absent, while directly assigned ones such as SPManager pass null
            // through. A null BillNumber becomes the literal text "null". ConfirmDate is the
            // server's local date when the call runs, in yyyy-MM-dd form, not a value from the
            // request.
            var data = new Dto.Input.MainBill.MainBillIndexInData()
            {
                SourceType = jObject["SourceType"].ToString(),
                GraspUserID = jObject["GraspUserID"].ToString(),
                BillType = jObject["BillType"].ToString(),
                BillNumberID = jObject["BillNumberID"].ToString(),
                GraspBillID = jObject["GraspBillID"].ToString(),
                BillAction = jObject["BillAction"].ToString(),
                GraspBillUrl = jObject["GraspBillUrl"].ToString(),
                BillFinish = jObject["BillFinish"].ToString(),
                BillData = new Dto.Input.MainBill.MainBillIndexInDataList()
                {
                    GraspOrderID = bill.ID.ToString(),
                    UploadTime = jObject["UploadTime"].ToString(),
                    BillDate = bill.HandoverDate!.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                    BillNo = bill.BillNumber ?? "null",// 保存时可能为空
                    DepotName = bill.DepName?.ToString() ?? "", 
                    DepotCode = bill.StockerCode?.ToString() ?? "",
                    DepotADDR = bill.DepAddrCode?.ToString() ?? "",
                    CodeNo = bill.DepCodeNo?.ToString() ?? "",
                    IsThird = bill.IsThird?.ToString() ?? "",

                    CreateMan = bill.BillUserName ?? "",
                    PComp = bill.VdrShortName ?? "",
                    CountType = bill.CountIDName ?? "",
                    MainSet = bill.MainSetName ?? "",
                    PrdShort = bill.ProductName ?? "",
                    EnSpec = bill.CName ?? "",
                    EnStock = bill.ENName ?? "",
                    CAS = bill.CASNo ?? "",
                    EngSpec = bill.ENName ?? "",
                    PackName = bill.Package ?? "",
                    Lastweight = bill.PackWeight?.ToString() ?? "",
                    USPrice = bill.PurcPrice?.ToString() ?? "",
                    RegVal = bill.KeyServerRegVal ?? "",
                    NetWeight = bill.Quantity?.ToString() ?? "",
                    GrossWeight = bill.NetRate?.ToString() ?? "",
                    COID = bill.CoNumber ?? "",
                    BCNO = bill.BatchForSer ?? "",
                    SPCode = bill.SPCode ?? "",
                    ConfirmDate = DateTime.Now.ToString("yyyy-MM-dd"),
                    CltNoRem = bill.CltNoRem ?? "",
                    MarkNO = bill.MarkNo ?? "",
                    MachineNO = bill.MachineNO,
                    PackCount = bill.PackQuantity?.ToString() ?? "",
                    EnWeightType = bill.PackUnitName ?? "",
                    ColLetter = bill.ExportCheckID?.ToString() ?? "",
                    ImportCheckCNName = bill.HuiLv?.ToString() ?? "",
                    Days = bill.Days?.ToString() ?? "",
                    ContainerNo = bill.WarehouseNo ?? "",
                    BFLabel = bill.BQuantity?.ToString() ?? "",
                    /**
                     * 虽然数据库对应的字段一样，但是实际储存里的内容不一样
                     */
                    OrderQTY = bill.Quantity?.ToString() ?? "",
                    OrderQTYSmall = bill.SmallUnitQTY?.ToString() ?? "",
                    RealQty = bill.Quantity?.ToString() ?? "",
                    RealQTYSmall = bill.SmallUnitQTY?.ToString() ?? "",
                    JinNumber = bill.JinNumber?.ToString() ?? "",
                    BQty = bill.BQuantity?.ToString() ?? "",//箱
                    BFQty = bill.BQuantity?.ToString() ?? "",//件

                    tBillType = bill.SpecialCountID?.ToString() ?? "",
                    ManuStartDate = bill.ProductionDate.ToString() ?? "",
                    ManuEndDate = bill.ProductionEndDate.ToString() ?? "",
                    PriceKG = bill.PriceKg?.ToString() ?? "",

                    SPManager = bill.SPManager,
                    SPKeeper = bill.SPKeeper,
                    WT2 = bill.PackWeightType,
                    FarmName = bill.ZhongYaoChangJia,
                    WLAmount = bill.WLAmount?.ToString(),
                    WLUnitPrice = bill.WLBuyPrice?.ToString(),
                    BrandName = bill.BrandName,
                    BatchNo = bill.BatchNo,
                    HandOverTime = bill.HandOverTime,

                    GoodsCNSH = bill.JSNameCH,
                    GoodsENSH = bill.JSNameEN,
                    GoodsSHBZ = bill.JSRemark,
                    GoodsCNYS = bill.DesNameCH,
                    GoodsYSBZ = bill.DesRemark,
                    GoodsENYS = bill.DesNameEN,
                    GoodsCNCS = bill.WTNameCH,
                    GoodsENCS = bill.WTNameEN,
                    GoodsCSBZ = bill.WTRemark,
                    GoodsCNZC = bill.HazNameCH,
                    GoodsENZC = bill.HazNameEN,
                    GoodsZCBZ = bill.HazRemark,
                    GoodsPEN = bill.NameEN,
                    EnCode = bill.ENCode,
                    SpecialCountText = bill.SpecialCountText,
                    Poison = bill.Poison,
                    ProductCode = bill.ProductCode,
                    CGTel = bill.CGTel,
                    CGPersonName = bill.CGPerson,
                    PackCode = bill.PackCode,

                    BJRX = bill.BJRX,
                    BJRP = bill.BJRP,
                    BJLI = bill.BJLI,
                    BJPI = bill.BJPI,
                    BJRC = bill.BJRC,
                    BJPF = bill.BJPF,
                    BJEC = bill.BJEC,
                    BJPT = bill.BJPT,
                    BJCT = bill.BJCT,
                    BJET = bill.BJET,
                    BJNW = bill.BJNW,
                    BJSC = bill.BJSC,
                    BJAC = bill.BJAC,
                    BJTC = bill.BJTC,
                    SMRC = bill.SMRC,
                    SMPC = bill.SMPC,
                    SMEC = bill.SMEC,
                    FGChecker1 = bill.FGChecker1,
                    FGChecker2 = bill.FGChecker2,
                    FGChecker3 = bill.FGChecker3,
                    SNChecker1 = bill.SNChecker1,
                    SNChecker2 = bill.SNChecker2,
                    SNChecker3 = bill.SNChecker3,
                    BillType = bill.BillType,
                    OrderNo = bill.OrderNo.ToString(),
                    CodeDeclare = bill.CodeDeclare,

                    CustAddress = bill.CustAddress,
                    CustTel = bill.CustTel,
                    VdrAddress = bill.VdrAddress,
                    VdrTel = bill.VdrTel,

                    StockerCode = bill.StockerCode,
                    ConcertedQuantity = bill.ConcertedQuantity?.ToString(),
                    ConcertedUnit = bill.ConcertedUnit,
                    FirstHandOver = bill.FirstHandOverText,
                    BalanceQuantity = bill.BalanceQuantity?.ToString(),

                    ComplaintNo = bill.ComplaintNo,
                    VdrBillNumber = bill.VdrBillNumber,
                    RegNumber = bill.RegNumber,
                    ShComment = bill.ShComment,
                    QuaNumber = bill.QuaNumber,
                    ExcNumber = bill.ExcNumber, //兴奋剂许可证号
                    StockType = bill.StockType, // 出库类型
                    BalanceQTY = bill.BalanceQTY?.ToString(), // 差异数量
                    BStockQTY = bill.BStockQTY?.ToString(), // 残次品数量
                    BOtherQTY = bill.BOtherQTY?.ToString(),
                    BBalanceQTY = bill.BBalanceQTY?.ToString(), // 残次差异数量
                    ODAComment = bill.ODAComment,
                    PickLists = bill.PickLists,
                    TakeDate = bill.TakeDate,
                    DriverName = bill.DriverName,
                    DriverPhone = bill.DriverPhone,
                    DriverLicense = bill.DriverLicense,
                    CarNumber = bill.CarNumber,
                    AuditMan = bill.AuditMan,
                    StockerMan = bill.StockerMan,
                    StockQTY = bill.StockQTY?.ToString(),
                    StockSmallQTY = bill.StockSmallQTY?.ToString(),
                    OtherQTY = bill.OtherQTY?.ToString(),
                    OtherQTYSmall = bill.OtherQTYSmall?.ToString(),

                    ShortCount = bill.ShortCount?.ToString(),
                    ShortCountSmall = bill.ShortCountSmall?.ToString(),
                    MergeDepotNo = bill.MergeDepotNo,
                    MergeDepotName = bill.MergeDepotName,
                    MergeDepotAddrNo = bill.MergeDepotAddrNo,
                    BatchForGrasp = bill.BatchForGrasp,
                    IsHandOverToOwner = bill.IsHandOverToOwner,
                    BillFinanceBatchNoBillDetailData = _tterpdto.Input.Bill_PoBill_BatchDetailInputData.To_BillFinanceBatchNoBillDetailData(tterp_bill["BillFinanceBatchNoBillDetailData"].ToString()) ,
                    products = _tterpdto.Input.Bill_PoBill_DetailInputData.To_ProductBillDetailData(tterp_bill["products"].ToString()),
                    multiHandoverList = _tterpdto.Input.Bill_SelfMadeHandOverBill_MultiHandOver_Entity_Info.To_Bill_SelfMadeHandOverBill_MultiHandOver_EntityData(multiHandoverList),
                }
            };
            // Like mainbill, this goes through the JSON sender with only the endpoint name.
            return InvokeJsonHanlder("mainbillindex", data);
        }

        /// <summary>
        /// 审批单据撤回
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public string BillAuditBack(object req)
        {
            // BillAuditBack and BillAudit read the same ten keys and differ only in the model type
            // and the endpoint name, so a key added to one is not picked up by the other.
            var jObject = ConvertObject(req);
            // Besides the usual header keys, GraspBatchID, GraspAppID, GraspAuditId and Method are
            // required; BillData is not read.
            var data = new Dto.Input.BillAudit.BillAuditBackReqData()
            {
                SourceType = jObject["SourceType"].ToString(),
                GraspBatchID = jObject["GraspBatchID"].ToString(),
                GraspUserID = jObject["GraspUserID"].ToString(),
                BillType = jObject["BillType"].ToString(),
                BillNumberID = jObject["BillNumberID"].ToString(),
                GraspBillID = jObject["GraspBillID"].ToString(),
                GraspAppID = jObject["GraspAppID"].ToString(),
                GraspBillUrl = jObject["GraspBillUrl"].ToString(),
                GraspAuditId = jObject["GraspAuditId"].ToString(),
                Method = jObject["Method"].ToString(),
            };
            // The withdrawal goes out under the endpoint name BillAuditBack with the base-class
            // source type.
            return InvokeXMLHanlder("BillAuditBack", data, SourceType["SourceType"]);
        }

        /// <summary>
        /// 审批单据
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public string BillAudit(object req)
        {
            // Reads the same keys as BillAuditBack; only the model built and the endpoint name
            // differ.
            var jObject = ConvertObject(req);
            // Method is copied as text with no check of its value here, so whatever the request
            // holds is forwarded as is.
            var data = new Dto.Input.BillAudit.BillAuditReqData()
            {
                SourceType = jObject["SourceType"].ToString(),
                GraspBatchID = jObject["GraspBatchID"].ToString(),
                GraspUserID = jObject["GraspUserID"].ToString(),
                BillType = jObject["BillType"].ToString(),
                BillNumberID = jObject["BillNumberID"].ToString(),
                GraspBillID = jObject["GraspBillID"].ToString(),
                GraspAppID = jObject["GraspAppID"].ToString(),
                GraspBillUrl = jObject["GraspBillUrl"].ToString(),
                GraspAuditId = jObject["GraspAuditId"].ToString(),
                Method = jObject["Method"].ToString(),
            };
            // The approval goes out under the endpoint name BillAudit through the XML path.
            return InvokeXMLHanlder("BillAudit", data, SourceType["SourceType"]);
        }

        /// <summary>
        /// 账号对应权限仓库维护
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public string userdepot(object req)
        {
            // The account credentials arrive as BillData.User and BillData.Password and are copied
            // as strings into the model; BillType is not read for this request.
            var jObject = ConvertObject(req);
            // GraspAppID joins the header keys here, and BillData must be an object that holds
            // both User and Password.
            var data = new Dto.Input.BaseInfo.UserDepotModel()
            {
                SourceType = jObject["SourceType"].ToString(),
                GraspUserID = jObject["GraspUserID"].ToString(),
                GraspAppID = jObject["GraspAppID"].ToString(),
                BillNumberID = jObject["BillNumberID"].ToString(),
                GraspBillID = jObject["GraspBillID"].ToString(),
                GraspBillUrl = jObject["GraspBillUrl"].ToString(),
                BillData = new Dto.Input.BaseInfo.UserDepotList()
                {
                    User = jObject["BillData"]["User"].ToString(),
                    Password = jObject["BillData"]["Password"].ToString(),
                },
            };
            // Sent through the XML path under the endpoint name userdepot.
            return InvokeXMLHanlder("userdepot", data, SourceType["SourceType"]);
        }

        /// <summary>
        /// 品名信息维护
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public string ptype(object req)
        {
            // ptype reads only the six header keys and sends no bill body, so any BillData in the
            // request is ignored.
            var jObject = ConvertObject(req);
            // The model carries identifiers and the bill URL only, with the same six keys btype
            // reads.
            var data = new Dto.Input.BaseInfo.ModifyPTypeModel()
            {
                SourceType = jObject["SourceType"].ToString(),
                GraspUserID = jObject["GraspUserID"].ToString(),
                GraspAppID = jObject["GraspAppID"].ToString(),
                BillNumberID = jObject["BillNumberID"].ToString(),
                GraspBillID = jObject["GraspBillID"].ToString(),
                GraspBillUrl = jObject["GraspBillUrl"].ToString(),
            };
            // Sent through the XML path under the endpoint name ptype.
            return InvokeXMLHanlder("ptype", data, SourceType["SourceType"]);
        }

        /// <summary>
        /// 客户信息更新
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public string btype(object req)
        {
            // Reads the same six header keys as ptype; only the model type and endpoint name
            // differ.
            var jObject = ConvertObject(req);
            // As in ptype, no bill body is built, so any BillData in the request is ignored.
            var data = new Dto.Input.BaseInfo.ModifyBTypeModel()
            {
                SourceType = jObject["SourceType"].ToString(),
                GraspUserID = jObject["GraspUserID"].ToString(),
                GraspAppID = jObject["GraspAppID"].ToString(),
                BillNumberID = jObject["BillNumberID"].ToString(),
                GraspBillID = jObject["GraspBillID"].ToString(),
                GraspBillUrl = jObject["GraspBillUrl"].ToString(),
            };
            // Sent through the XML path under the endpoint name btype.
            return InvokeXMLHanlder("btype", data, SourceType["SourceType"]);
        }

        /// <summary>
        /// 品名化学品申报获取
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public string getactived(object req)
        {
            // Only SourceType is read from the request; every other key is ignored.
            var jObject = ConvertObject(req);
            // The model gets nothing but SourceType from the request.
            var data = new Dto.Input.BaseInfo.GetActivedModel
            {
                SourceType = jObject["SourceType"].ToString(),
            };
            // Sent through the XML path under the endpoint name getactived.
            return InvokeXMLHanlder("getactived", data, SourceType["SourceType"]);
        }

        /// <summary>
        /// 系统参数设置
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public string getttertpssetconfig(object req)
        {
            // Builds two objects: the model that is sent, which holds SourceType, and a settings
            // list read from BillData that travels inside the model as XML text.
            var jObject = ConvertObject(req);
            // Only SourceType is set from the request here; XmlData is filled in further down.
            var data = new Dto.Input.System.GetTTERPSConfigModel
            {
                SourceType = jObject["SourceType"].ToString(),
            };
            // All twenty-three settings are required keys of BillData and are copied as text
            // without any check of their values.
            var Data = new Dto.Input.System.GetTTERPSConfigModelList
            {
                Depositary = jObject["BillData"]["Depositary"].ToString(),
                UseBillDays = jObject["BillData"]["UseBillDays"].ToString(),
                IsCheckW3SystemDate = jObject["BillData"]["IsCheckW3SystemDate"].ToString(),
                UseAutomatic = jObject["BillData"]["UseAutomatic"].ToString(),
                UsePyCode = jObject["BillData"]["UsePyCode"].ToString(),
                UseSMSServer = jObject["BillData"]["UseSMSServer"].ToString(),
                UsePhoneAPPService = jObject["BillData"]["UsePhoneAPPService"].ToString(),
                ProductAP = jObject["BillData"]["ProductAP"].ToString(),
                PurchaseType = jObject["BillData"]["PurchaseType"].ToString(),
                PurcBusinessNO = jObject["BillData"]["PurcBusinessNO"].ToString(),
                DefaultHCA = jObject["BillData"]["DefaultHCA"].ToString(),
                PurAccWarSigned = jObject["BillData"]["PurAccWarSigned"].ToString(),
                SaleAccWarSigned = jObject["BillData"]["SaleAccWarSigned"].ToString(),
                ServAccWarSigned = jObject["BillData"]["ServAccWarSigned"].ToString(),
                StockerInputHeader = jObject["BillData"]["StockerInputHeader"].ToString(),
                StockerOutputHeader = jObject["BillData"]["StockerOutputHeader"].ToString(),
                StockerRepairHeader = jObject["BillData"]["StockerRepairHeader"].ToString(),
                QuoteHeader = jObject["BillData"]["QuoteHeader"].ToString(),
                OrderHeader = jObject["BillData"]["OrderHeader"].ToString(),
                PlanningHeader = jObject["BillData"]["PlanningHeader"].ToString(),
                DeliveryTime = jObject["BillData"]["DeliveryTime"].ToString(),
                FormSetConfig = jObject["BillData"]["FormSetConfig"].ToString(),
                AccessLicense = jObject["BillData"]["AccessLicense"].ToString(),
            };
            // The settings object is converted again with ConvertObject and then handed to
            // XmlObjectHandle, whose out parameter returns the XML text.
            XmlObjectHandle(ConvertObject(Data), out string xmldata);
            // This assignment has to come before the send, because the model is what goes out;
            // without it the settings would not travel.
            data.XmlData = xmldata;
            // The endpoint name is whatever the model holds in BillNumberID rather than a literal
            // as in the other methods, so that value decides where the settings go.
            return InvokeXMLHanlder(data.BillNumberID, data, SourceType["SourceType"]);
        }
        /// <summary>
        /// 索三神算号获取
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public string GetRalmevelS3GodNumber(object req)
        {
            // Only SourceType is read from the request, the same as in getactived.
            var jObject = ConvertObject(req);
            // The model holds SourceType alone; no bill or user identifiers are copied.
            var data = new Dto.Input.System.GetRalmevelS3GodNumberModel
            {
                SourceType = jObject["SourceType"].ToString(),
            };
            // The first argument is an empty string, not an endpoint name as in every other
            // method, and the base-class source type is passed as usual.
            return InvokeXMLHanlder("", data, SourceType["SourceType"]);
        }
    }
}
