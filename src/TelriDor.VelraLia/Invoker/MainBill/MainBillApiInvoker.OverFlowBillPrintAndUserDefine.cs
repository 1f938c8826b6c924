/*
 * Submits an overflow bill through its application service and reads the user-defined fields
 * stored for a bill. OverFlowBill follows the same flow as the stock-out bills but maps the
 * in-warehouse fields (KIDIn, CargoIDIn) instead of the out ones. It binds the service, builds
 * header and detail inputs from the request strings and attaches payment accounts. It then saves
 * or passes, and audits on success. The user-define methods open a context on the request's
 * ZTDBName database and use Sys_BillName to find the table that holds the bill type's custom
 * fields. They then read that table's rows for the edited bill id into DTOs.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.VelraLia.Invoker.MainBill.Domain;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    /// <summary>
    /// 主单据API接口
    /// </summary>
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region 经营杂费

        /// <summary>
        /// 经营杂费保存及审核接口
        /// 调用应用服务层OverFlowBillAppService方法    
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput OverFlowBill(SubmitBillReqData model)
        {
            // Only the string "1" marks the bill as an initialization bill for every detail row.
            bool IsIni = false;
            if (model.IsIni == "1")
            {
                IsIni = true;
            }
            // The local BillType shadows the instance property, so this.BillType is assigned
            // explicitly to keep the cast value on the instance as well.
            BillType BillType = (BillType)model.BillType;
            this.BillType = BillType;
            // The service is resolved from Manger and bound to the bill type before any Save, Pass
            // or Auditing call in this method.
            IOverFlowBillAppService _IOverFlowBillAppService = Manger.Resolve<IOverFlowBillAppService>();
            _IOverFlowBillAppService.Bind(BillType);

            // A blank or whitespace SID defaults to 2; otherwise int.Parse throws on non-numeric
            // text. The result feeds the header, the period lookup and every detail row.
            int SID = 0;
            if (string.IsNullOrWhiteSpace(model.BillHeadData.SID))
            {
                SID = 2;//默认零售部门
            }
            else
            {
                SID = int.Parse(model.BillHeadData.SID);
            }
            #region BillHeadData 396 复制

            // The text "NULL" counts as a blank source bill type. This default and the price-type
            // default are written back onto the request header in place.
            if (string.IsNullOrWhiteSpace(model.BillHeadData.SourceBillType) || model.BillHeadData.SourceBillType == "NULL")
            {
                model.BillHeadData.SourceBillType = "0";
            }

            if (string.IsNullOrWhiteSpace(model.BillHeadData.PriceType))
            {
                model.BillHeadData.PriceType = "0";
            }

            // KIDIn and UserID are required numbers here, while EID, DID, BID and DealBID fall
            // back to 0 when empty and a blank BusineTypeID becomes 0. The id is the edit id only
            // when IfEditBill is "1". CreateDate is truncated to millisecond precision by the
            // format round trip.
            var BillEntity = new OverFlowBillInput
            {
                BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,//单据号 临时单据ID<0
                ATID = 0,
                OtherInOutType = string.IsNullOrWhiteSpace(model.BillHeadData.BusineTypeID) ? 0 : int.Parse(model.BillHeadData.BusineTypeID), //经营杂费类型
                BillCode = model.BillHeadData.BillCode,//单据编号
                EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID), //经手人编号
                EFullName = model.BillHeadData.ETypeName,//经手人名称
                BillType = BillType,//单据类型
                SID = SID,//取单据业务部门
                SFullName = model.BillHeadData.STypeName,//部门名称
                KInID = int.Parse(model.BillHeadData.KIDIn),//仓库编号
                KInFullName = model.BillHeadData.KTypeNameIn,//主仓库名称
                BillDate = model.BillHeadData.BillDate,//单据日期
                Maker = int.Parse(model.BillHeadData.UserID),//制单人
                MakerName = model.BillHeadData.UserName,//制单人名称
                DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? 0 : int.Parse(model.BillHeadData.DID), //部门编号
                DFullName = model.BillHeadData.DTypeName,//部门名称
                RedWord = 0,//红冲标志
                Poster = 0, //审核人
                Reviser = 0,//修改人
                WriteOff = 0,//核销人 
                RedReason = "",//红冲原因
                CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),//创建日期
                Period = GetPeriod(model.ZTDBName, SID),//会计期间
                Draft = model.Draft,//是否保存
                BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? 0 : int.Parse(model.BillHeadData.BID), //往来单位编号
                BFullName = model.BillHeadData.BTypeName,//往来单位名称
                DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? 0 : int.Parse(model.BillHeadData.DealBID), //经销商编号 
                DealBName = model.BillHeadData.DealBTypeName,//经销商名称
                ARAPACID = 0,
                TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                FileIDList = "",
                Explain = model.BillHeadData.Explain,//摘要
                Comment = model.BillHeadData.Comment,//备注
                ImportType = 1000,//导入类型
            };
            // Any non-positive id, including an edit id of 0, becomes -1, the value used for a new
            // bill.
            if (BillEntity.BillNumberId <= 0)
            {
                BillEntity.BillNumberId = -1;
            }
            #endregion
            #region BillBodyData 172
            // RowIndex gives zero-based __RowIndex values in body order; ShowOrder comes
            // separately from each row's RowNum.
            List<OverFlowInputDetail> items = new List<OverFlowInputDetail>();
            StockCargoModel CargoModel = new StockCargoModel();
            int RowIndex = 0;
            foreach (var x in model.BillBodyData)
            {
                string strSerial = "";
                // A missing or "0" in-cargo location is replaced by the in-warehouse's default
                // location, written back onto the request row. If the lookup returns null, CargoID
                // ends up 0.
                if (string.IsNullOrEmpty(x.CargoIDIn) || x.CargoIDIn == "0")
                {
                    //查询货位信息，
                    CargoModel = GetStockCargoInfo(model.ZTDBName, x.KIDIn);
                    if (CargoModel != null)
                    {
                        x.CargoIDIn = CargoModel.CargoID;
                        x.CargoNameIn = CargoModel.CargoFullName;
                    }
                }
                #region InvoiceDetailEntity
                // Serials are trimmed and wrapped in "я" delimiters, e.g. "A1" and "B2" give
                // "яA1яB2я"; a null or empty list leaves an empty string.
                if (x.BodySerialList != null)
                {//如果有序列号信息，就添加
                    if (x.BodySerialList.Count > 0)
                    {
                        strSerial = "я";
                        foreach (var item in x.BodySerialList)
                        {
                            strSerial = strSerial + item.Serial.ToString().Trim() + "я";
                        }
                    }
                }

                // Cost price is looked up against the in-warehouse rather than an out-warehouse,
                // for the row's product and base quantity.
                decimal CostPrirce = GetCostPrice(model.ZTDBName, int.Parse(x.PID), Convert.ToInt32(x.KIDIn), decimal.Parse(x.BaseQty));
                // Both prices are per base unit: a unit price of 12 at rate 6 gives 2. A rate of 0
                // throws DivideByZeroException.
                decimal price = decimal.Parse(x.UnitPrice) / decimal.Parse(x.UnitRate);
                decimal cost = decimal.Parse(x.NUnitPrice) / decimal.Parse(x.UnitRate);

                // A zero Price falls back to cost price, and a zero Total becomes BaseQty times
                // cost price, e.g. 4 units at cost 2.5 give 10. IfRepair is fixed at 0, and
                // FloatQty is read only when SideUID is present.
                OverFlowInputDetail DetailItem = new OverFlowInputDetail
                {
                    ID = string.IsNullOrEmpty(x.EditDetailID) ? -1 : int.Parse(x.EditDetailID), //明细id
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1, //单据id
                    __RowIndex = RowIndex,//行号
                    KID = Convert.ToInt32(x.KIDIn),//仓库id
                    CargoID = string.IsNullOrEmpty(x.CargoIDIn) ? 0 : int.Parse(x.CargoIDIn),//货位编号
                    CargoFullName = x.CargoNameIn,//货位名称
                    PID = int.Parse(x.PID),//商品编号
                    FullName = x.PTypeName,//商品名称
                    UserCode = x.PTypeCode,//商品代码
                    SID = SID,//部门ID
                    CostingMethod = int.Parse(x.CostingMethod),//计价方式
                    IsIni = IsIni,//是否期初
                    IfRepair = 0,//是否维修
                    Qty = decimal.Parse(x.BaseQty),//数量
                    MQty = decimal.Parse(x.UnitQty),//复合数量
                    Price = price == 0 ? CostPrirce : price,//单价
                    MPrice = decimal.Parse(x.UnitPrice),//复合单价
                    Total = decimal.Parse(x.Total) == 0 ? decimal.Parse(x.BaseQty) * CostPrirce : decimal.Parse(x.Total),//总额
                    UID = int.Parse(x.UID),//单位ID 
                    MUID = int.Parse(x.MUID),//条码单位ID 
                    MUnitRate = decimal.Parse(x.UnitRate),//条码单位系数 
                    MUnitMsg = "",//条码单位信息
                    ItemID = 0,//品牌编号
                    GoodsNumber = x.GoodsNumber,//订单号
                    GoodsCostOrder = string.IsNullOrEmpty(x.GoodsCostOrder) ? 0 : int.Parse(x.GoodsCostOrder),//出单资费排序
                    GoodsCostPrice = string.IsNullOrEmpty(x.GoodsCostPrice) ? 0 : decimal.Parse(x.GoodsCostPrice),//商品出单成本
                    ProduceDate = x.ProduceDate,//生产日期
                    ValidDate = x.ValidDate,//失效日期
                    FloatUID = string.IsNullOrEmpty(x.SideUID) ? -1 : int.Parse(x.SideUID),//辅单位ID 
                    FloatUnit = x.SideUnitName ?? "",//辅单位名称 
                    FloatUnitRate = string.IsNullOrEmpty(x.SideUnitRate) ? 0 : decimal.Parse(x.SideUnitRate),//辅单位系数 
                    FloatUnitMsg = "",//辅单位信息 
                    FloatQty = string.IsNullOrEmpty(x.SideUID) ? 0 : decimal.Parse(x.SideUnitQty),//辅单位数量
                    Serial = strSerial,
                    Remarks1 = "",
                    Remarks2 = "",
                    Remarks = x.Comment,
                    RedWord = 0,
                    IsBaseUnitID = x.MUID == x.UID,
                    ShowOrder = int.Parse(x.RowNum),
                };
                // The row is added first and the sum is then taken over the whole list. After the
                // last row TotalMoney equals the sum of all detail totals; an empty body keeps the
                // header's BillTaxTotal.
                items.Add(DetailItem);
                BillEntity.TotalMoney = items.Sum(d => d.Total);
                RowIndex++;
                #endregion
            }
            BillEntity.Details = items;

            #region 多级账中
            List<ATypeDetailEntity> multAType = new List<ATypeDetailEntity>();
            // A null payment list leaves MultAType empty. Each account's ParID is ATypeID without
            // its last five characters, and shorter ids give an empty string.
            if (model.BillPayDataList != null)
            foreach (var item in model.BillPayDataList)
            {
                multAType.Add(new ATypeDetailEntity
                {
                    AID = Convert.ToInt32(item.AID),
                    ATypeID = item.ATypeID,
                    AFullName = item.ATypeName,
                    BillType = model.BillType,
                    VipId = string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID),
                    VipCardCode = item.VipCardCode,
                    VipTotal = 0,
                    PayType = 0,
                    Total = Convert.ToDecimal(item.Total),
                    TotalInMoney = Convert.ToDecimal(item.Total),
                    NTotalInMoney = Convert.ToDecimal(item.NTotal),
                    ParID = item.ATypeID.Substring(0, Math.Max(0, item.ATypeID.Length - 5)),
                    Comment = item.Comment
                });
            }
            BillEntity.MultAType = multAType;
            #endregion
            #endregion
            //调用保存或审核接口
            if (model.Draft)
            {
                // Drafts go to Save and other requests to Pass; the result is kept in the shared
                // _BillResultOutput field.
                _BillResultOutput = _IOverFlowBillAppService.Save(BillEntity);
            }
            else
            {
                _BillResultOutput = _IOverFlowBillAppService.Pass(BillEntity);
            }

            // Any error returns immediately, so Auditing never follows a save or pass that
            // reported errors.
            if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
            {
                return _BillResultOutput;
            }
            else
            {
                //保存成功后审核
                if (_BillResultOutput.Result.Type == MsgType.Success)
                {
                    // On success the id assigned by the service replaces the input's id before
                    // Auditing runs, and the Auditing result is returned. A non-success result
                    // without errors is returned as it came from Save or Pass.
                    BillEntity.BillNumberId = _BillResultOutput.Result.BillNumberid;
                    _BillResultOutput = _IOverFlowBillAppService.Auditing(BillEntity);
                }
                return _BillResultOutput;
            }
        }

        #endregion 经营杂费

        #region 打印记录

        /// <summary>
        /// 打印记录
        /// </summary>
        /// <param name="model"></param>
        public void PrintRecord(SubmitBillReqData model)
        {
            // Only the request's ZTDBName is used. A context is opened on that database, the fixed
            // statement is executed with an empty parameter object, and the context is disposed
            // when the using block ends; nothing is returned.
            string sql = string.Format("SELECT * from Bill_PrintRecord");
            using (DbContext dbContext = (DbContext)Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
            {
                dbContext.Execute(sql, new
                {
                });
            }
        }

        #endregion 打印记录

        #region 用户自定义数据

        /// <summary>
        /// 主表自定义
        /// </summary>
        /// <param name="model"></param>
        public UserDefineBillIndexDto IndexUserDefine(SubmitBillReqData model)
        {
            // The first query finds the name of the table that holds header-level custom fields
            // for the header's bill type.
            string sql = string.Format(@"SELECT UserDefineIndexTable FROM dbo.Sys_BillName WHERE BillType=@BillType");

            using (DbContext dbContext = (DbContext)Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
            {
                // This parameter takes BillType from BillHeadData, while the second query uses the
                // request's numeric BillType cast to the enum, so both must name the same type.
                DataTable dt = dbContext.QueryDataTable(sql, new { model.BillHeadData.BillType });
                if (dt.Rows.Count > 0)
                {
                    // The record is selected by the edit bill id, passed as the raw
                    // EditBillNumberID string, and by bill type.
                    sql = string.Format(@"SELECT * FROM " + dt.Rows[0]["UserDefineIndexTable"].ToString() + " where BillNumberId=@BillNumberId and  BillType=@BillType");
                    dt = dbContext.QueryDataTable(sql, new { BillNumberId = model.BillHeadData.EditBillNumberID, BillType = (BillType)model.BillType });
                }
                // Row 0 is read unconditionally, so a row must come back. If the config lookup
                // found nothing, dt still holds that empty result. UD1–UD15 and UD32 are taken as
                // text. UD16–UD25 are parsed as decimals and UD26–UD30 as ints, so those columns
                // must hold parseable values. UD31 is fixed at 0 and the display and full-name
                // fields stay empty. EditBillNumberID must parse as a long.
                return new UserDefineBillIndexDto
                {
                    BillNumberId = long.Parse(model.BillHeadData.EditBillNumberID),
                    BillType = (BillType)model.BillType,
                    BillDIY_Ud1 = dt.Rows[0]["UD1"].ToString(),
                    BillDIY_Ud2 = dt.Rows[0]["UD2"].ToString(),
                    BillDIY_Ud3 = dt.Rows[0]["UD3"].ToString(),
                    BillDIY_Ud4 = dt.Rows[0]["UD4"].ToString(),
                    BillDIY_Ud5 = dt.Rows[0]["UD5"].ToString(),
                    BillDIY_Ud6 = dt.Rows[0]["UD6"].ToString(),
                    BillDIY_Ud7 = dt.Rows[0]["UD7"].ToString(),
                    BillDIY_Ud8 = dt.Rows[0]["UD8"].ToString(),
                    BillDIY_Ud9 = dt.Rows[0]["UD9"].ToString(),
                    BillDIY_Ud10 = dt.Rows[0]["UD10"].ToString(),
                    BillDIY_Ud11 = dt.Rows[0]["UD11"].ToString(),
                    BillDIY_Ud12 = dt.Rows[0]["UD12"].ToString(),
                    BillDIY_Ud13 = dt.Rows[0]["UD13"].ToString(),
                    BillDIY_Ud14 = dt.Rows[0]["UD14"].ToString(),
                    BillDIY_Ud15 = dt.Rows[0]["UD15"].ToString(),
                    BillDIY_Ud16 = decimal.Parse(dt.Rows[0]["UD16"].ToString()),
                    BillDIY_Ud17 = decimal.Parse(dt.Rows[0]["UD17"].ToString()),
                    BillDIY_Ud18 = decimal.Parse(dt.Rows[0]["UD18"].ToString()),
                    BillDIY_Ud19 = decimal.Parse(dt.Rows[0]["UD19"].ToString()),
                    BillDIY_Ud20 = decimal.Parse(dt.Rows[0]["UD20"].ToString()),
                    BillDIY_Ud21 = decimal.Parse(dt.Rows[0]["UD21"].ToString()),
                    BillDIY_Ud22 = decimal.Parse(dt.Rows[0]["UD22"].ToString()),
                    BillDIY_Ud23 = decimal.Parse(dt.Rows[0]["UD23"].ToString()),
                    BillDIY_Ud24 = decimal.Parse(dt.Rows[0]["UD24"].ToString()),
                    BillDIY_Ud25 = decimal.Parse(dt.Rows[0]["UD25"].ToString()),
                    BillDIY_Ud26 = int.Parse(dt.Rows[0]["UD26"].ToString()),
                    BillDIY_Ud27 = int.Parse(dt.Rows[0]["UD27"].ToString()),
                    BillDIY_Ud28 = int.Parse(dt.Rows[0]["UD28"].ToString()),
                    BillDIY_Ud29 = int.Parse(dt.Rows[0]["UD29"].ToString()),
                    BillDIY_Ud30 = int.Parse(dt.Rows[0]["UD30"].ToString()),
                    BillDIY_Ud32 = dt.Rows[0]["UD32"].ToString(),
                    BillDIY_Ud31 = 0,
                    BillDisplay_Ud33 = "",
                    BillDisplay_Ud34 = "",
                    BillDisplay_Ud35 = "",
                    BillDisplay_Ud36 = "",
                    BillDisplay_Ud37 = "",
                    BillDisplay_Ud38 = "",
                    BillDisplay_Ud39 = "",
                    BillDisplay_Ud40 = "",
                    BillDisplay_Ud41 = "",
                    BillDisplay_Ud42 = "",
                    BillDisplay_Ud43 = "",
                    BillDisplay_Ud44 = "",
                    BillDisplay_Ud45 = "",
                    BillDisplay_Ud46 = "",
                    BillDisplay_Ud47 = "",
                    BillDisplay_Ud48 = "",
                    BillDisplay_Ud49 = "",
                    BillDisplay_Ud50 = "",
                    BillDIYFullname_Ud26 = "",
                    BillDIYFullname_Ud27 = "",
                    BillDIYFullname_Ud28 = "",
                    BillDIYFullname_Ud29 = "",
                    BillDIYFullname_Ud30 = "",
                    BillDIYFullname_Ud31 = ""
                };
            }
        }

        /// <summary>
        /// 从表自定义
        /// </summary>
        /// <param name="model"></param>
        public List<UserDefineBillDetailDto> DetailUserDefine(SubmitBillReqData model)
        {
            // The list is returned even when nothing is found, so callers get an empty list rather
            // than null.
            List<UserDefineBillDetailDto> list = new List<UserDefineBillDetailDto>();
            // The first query finds the table holding detail-level custom fields for the header's
            // bill type.
            string sql = string.Format(@"SELECT UserDefineDetailTable FROM dbo.Sys_BillName WHERE BillType=@BillType");

            using (DbContext dbContext = (DbContext)Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
            {
                DataTable dt = dbContext.QueryDataTable(sql, new { model.BillHeadData.BillType });
                if (dt.Rows.Count > 0)
                {
                    // That table is read for every row of the edited bill and bill type;
                    // BillNumberId is bound as the raw EditBillNumberID string.
                    sql = string.Format(@"SELECT * FROM " + dt.Rows[0]["UserDefineDetailTable"].ToString() + " where BillNumberId=@BillNumberId and  BillType=@BillType");
                    dt = dbContext.QueryDataTable(sql, new { BillNumberId = model.BillHeadData.EditBillNumberID, BillType = (BillType)model.BillType });
                }
                // If the config lookup had no row, dt is still that empty result, so an empty list
                // comes back; the same happens when the bill has no custom detail rows.
                if (dt.Rows.Count > 0)
                {
                    UserDefineBillDetailDto BillDetailDefine = null;
                    // __RowIndex is one-based here (i + 1), unlike the zero-based indices set when
                    // bills are submitted.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Each row's ID and InOrOut must parse as integers. Column types follow
                        // the header rule: UD1–UD15 and UD32 are text, UD16–UD25 decimals and
                        // UD26–UD30 ints, and UD31 is fixed at 0.
                        BillDetailDefine = new UserDefineBillDetailDto
                        {
                            BillNumberId = long.Parse(model.BillHeadData.EditBillNumberID),
                            BillType = (BillType)model.BillType,
                            ID = int.Parse(dt.Rows[i]["ID"].ToString()),
                            __RowIndex = i + 1,
                            InOrOut = int.Parse(dt.Rows[i]["InOrOut"].ToString()),
                            BillDIY_Ud1 = dt.Rows[i]["UD1"].ToString(),
                            BillDIY_Ud2 = dt.Rows[i]["UD2"].ToString(),
                            BillDIY_Ud3 = dt.Rows[i]["UD3"].ToString(),
                            BillDIY_Ud4 = dt.Rows[i]["UD4"].ToString(),
                            BillDIY_Ud5 = dt.Rows[i]["UD5"].ToString(),
                            BillDIY_Ud6 = dt.Rows[i]["UD6"].ToString(),
                            BillDIY_Ud7 = dt.Rows[i]["UD7"].ToString(),
                            BillDIY_Ud8 = dt.Rows[i]["UD8"].ToString(),
                            BillDIY_Ud9 = dt.Rows[i]["UD9"].ToString(),
                            BillDIY_Ud10 = dt.Rows[i]["UD10"].ToString(),
                            BillDIY_Ud11 = dt.Rows[i]["UD11"].ToString(),
                            BillDIY_Ud12 = dt.Rows[i]["UD12"].ToString(),
                            BillDIY_Ud13 = dt.Rows[i]["UD13"].ToString(),
                            BillDIY_Ud14 = dt.Rows[i]["UD14"].ToString(),
                            BillDIY_Ud15 = dt.Rows[i]["UD15"].ToString(),
                            BillDIY_Ud16 = decimal.Parse(dt.Rows[i]["UD16"].ToString()),
                            BillDIY_Ud17 = decimal.Parse(dt.Rows[i]["UD17"].ToString()),
                            BillDIY_Ud18 = decimal.Parse(dt.Rows[i]["UD18"].ToString()),
                            BillDIY_Ud19 = decimal.Parse(dt.Rows[i]["UD19"].ToString()),
                            BillDIY_Ud20 = decimal.Parse(dt.Rows[i]["UD20"].ToString()),
                            BillDIY_Ud21 = decimal.Parse(dt.Rows[i]["UD21"].ToString()),
                            BillDIY_Ud22 = decimal.Parse(dt.Rows[i]["UD22"].ToString()),
                            BillDIY_Ud23 = decimal.Parse(dt.Rows[i]["UD23"].ToString()),
                            BillDIY_Ud24 = decimal.Parse(dt.Rows[i]["UD24"].ToString()),
                            BillDIY_Ud25 = decimal.Parse(dt.Rows[i]["UD25"].ToString()),
                            BillDIY_Ud26 = int.Parse(dt.Rows[i]["UD26"].ToString()),
                            BillDIY_Ud27 = int.Parse(dt.Rows[i]["UD27"].ToString()),
                            BillDIY_Ud28 = int.Parse(dt.Rows[i]["UD28"].ToString()),
                            BillDIY_Ud29 = int.Parse(dt.Rows[i]["UD29"].ToString()),
                            BillDIY_Ud30 = int.Parse(dt.Rows[i]["UD30"].ToString()),
                            BillDIY_Ud32 = dt.Rows[i]["UD32"].ToString(),
                            BillDIY_Ud31 = 0
                        };
                        list.Add(BillDetailDefine);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// 保存主表备注
        /// </summary>
        public string UpdateExplain()
        {
            // Returns an empty string without reading the request or touching the database.
            return "";
        }

        #endregion 用户自定义数据
    }
}
