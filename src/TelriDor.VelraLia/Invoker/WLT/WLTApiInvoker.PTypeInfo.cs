/*
 * Adds or modifies a product from a JSON request. AddPTypeInfo reads Param, sets the session login
 * for the target account database, builds unit, entry-code and assistant-unit data, and passes
 * them to IPTypeAppService.SavePtype. With mType 3 it first loads the stored product through
 * GetPTypeInfoById, then re-reads the stored base-rate unit and assistant units through
 * GetPtypeUnitPrice and GetPtypeUnitFloat, so fields the request does not carry come from the
 * database. For new products, getIsService takes the service flag from the parent class. After a
 * successful save, images are stored and the product cache entry is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.VelraLia;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Input;
using TelriDor.VelraLia.Dto.Enum.BaseInfo;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.Web;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Application.Services.Ptype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.Config;
using TelriDor.Web.Config.BaseInfoCache;
using TelriDor.DbConnection;
using TelriDor.Versions;
using Newtonsoft.Json;

using System.Net.Http;
using TelriDor.Web.BasicConfigModules.Application.Services.Stock;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stock;
using TelriDor.Web.BasicConfigModules.Domain.Model.Cargo;
using AutoMapper;
using AutoMapper;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.Dto.Input.BaseInfo;
using TelriDor.VelraLia.Dto.Output.BaseInfo;
using TelriDor.Web.Models;
using ICSharpCode.SharpZipLib.Zip;
using static System.Net.Mime.MediaTypeNames;
using TelriDor.VelraLia.Dto.Output.BaseInfo;
using Newtonsoft.Json.Linq;
using TelriDor.DbConnection;
using Microsoft.Extensions.DependencyInjection;



using TelriDor.VelraLia.Dto.Output;


namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region 基本信息接口
        #region 商品
        /// <summary>
        /// 新增修改商品
        /// </summary>
        /// <param name="mType">mType:1-新增商品，其他-商品修改</param>
        /// <returns></returns>
        public ExecuteResult AddPTypeInfo(int mType)
        {
            // Stays "1" when no request unit is flagged as base; for a new product this value
            // becomes the base, sale, buy and stock unit ids.
            string BaseUnitId = "1";
            // Keyed by the unit UID string; holds only units that carry at least one entry code.
            Dictionary<string, MultCodeDto> dataEntryCodes;
            List<PTypeUnitEntity> Listpu;
            string strMtype = "";
            // Any mType other than 1, including 3, is worded as a modification in the result and
            // log messages.
            if (mType == 1) { strMtype = "新增"; } else { strMtype = "修改"; }

            try
            {

                // Missing or malformed JSON throws, and the catch turns it into a generic
                // call-error result.
                ModifyPTypeModel objv = JsonConvert.DeserializeObject<ModifyPTypeModel>(Param.ToString());
                dataEntryCodes = new Dictionary<string, MultCodeDto>();
                Listpu = new List<PTypeUnitEntity>();
                string CompanyID = string.Empty;
                bool IsMergeCheck_Err = false;
                // GetCompanyID fills both the flag and the id from ZTDBName; the request is
                // rejected here only when the flag is set and the id is empty. An empty id without
                // the flag makes long.Parse below throw into the catch.
                GetCompanyID(ref IsMergeCheck_Err, ref CompanyID, objv.ZTDBName);

                if (IsMergeCheck_Err && string.IsNullOrEmpty(CompanyID))
                    return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查");

                List<PTypeAssistUnitEntity> lspa = new List<PTypeAssistUnitEntity>();

                string guid = "";
                string yunCID = "";
                GetAccountList(objv.DBName, ref guid, ref yunCID);
                // Records the login for this request before anything is saved; CompanyID, LoginID
                // and the account id are parsed here, so non-numeric values end in the catch.
                SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo()
                {
                    CompanyID = long.Parse(CompanyID),
                    UserID = int.Parse(objv.LoginID),
                    AccountID = int.Parse(GetAccountID(objv.DBName)),
                    AccountCode = GetAccountZTCode(objv.DBName),
                    DataBase = objv.DBName.Trim(),
                    ConnectionString = ConnectionUtils.GetConnectionString(objv.DBName),
                    IsLoginOpManage = false,
                    AGuid = guid,
                    YunCID = yunCID
                });

                // For any mType other than 3, this record is never loaded, so every field later
                // copied from it keeps the TB_Bas_Ptype default.
                var pTypeInfo = new TB_Bas_Ptype();
                List<PTypeDefaultStockEntity> Stocks = new List<PTypeDefaultStockEntity>();

                // Only mType 3 reads the stored product and its default stocks; GetPTypeInfoById
                // throws when the product is missing or outside the login's scope.
                if (mType == 3)
                {
                    pTypeInfo = GetPTypeInfoById(objv.ZTDBName, objv.LoginID, int.Parse(objv.PID));
                    Stocks = pTypeInfo.Stocks;
                }
                // Looks up the parent class by objv.ParID; the result is used only when adding.
                bool IsServiceNo = getIsService(objv.ZTDBName, objv.LoginID, objv.ParID);
                if (objv.UnitList.Count > 0)
                {
                    // Each request unit becomes one PTypeUnitEntity; every price string goes
                    // through decimal.Parse, so an empty or non-numeric price throws into the
                    // catch.
                    objv.UnitList.ForEach(x =>
                    {
                        // When several units are flagged, the last one wins: with units 2 and 3
                        // both flagged "1", BaseUnitId ends as "3".
                        if (x.IsBaseUnitID.Equals("1"))
                        {
                            BaseUnitId = x.UID;
                        }
                        var Codes = new List<string>();
                        if (x.EntryCodeList.Count > 0)
                        {
                            x.EntryCodeList.ForEach(e =>
                            {
                                Codes.Add(e.EntryCode);
                            });
                        }
                        // A unit is registered when it has list codes or a default code.
                        // Dictionary.Add throws on a repeated UID, which ends in the catch.
                        if (x.EntryCodeList.Count > 0 || !string.IsNullOrEmpty(x.EntryCode))
                        {
                            // Example: UID "2", EntryCode "A" and list codes A and B give key "2"
                            // with DefaultCode "A", Codes [A, B] and UId 2.
                            dataEntryCodes.Add(x.UID, new MultCodeDto() { DefaultCode = x.EntryCode, Codes = Codes, UId = int.Parse(x.UID) });
                        }
                        // OldUnitid is null when adding and the unit's own UID otherwise;
                        // __rowIndex comes from the request's UnitNum.
                        Listpu.Add(new PTypeUnitEntity()
                        {
                            TopSalePrice = decimal.Parse(x.TopSalePrice),
                            TopBuyPrice = decimal.Parse(x.TopBuyPrice),
                            RetailPrice = decimal.Parse(x.RetailPrice),
                            PreSalePrice10 = decimal.Parse(x.PreSalePrice10),
                            PreSalePrice9 = decimal.Parse(x.PreSalePrice9),
                            PreSalePrice8 = decimal.Parse(x.PreSalePrice8),
                            PreSalePrice7 = decimal.Parse(x.PreSalePrice7),
                            PreSalePrice6 = decimal.Parse(x.PreSalePrice6),
                            PreSalePrice5 = decimal.Parse(x.PreSalePrice5),
                            PreSalePrice4 = decimal.Parse(x.PreSalePrice4),
                            PreSalePrice3 = decimal.Parse(x.PreSalePrice3),
                            PreSalePrice2 = decimal.Parse(x.PreSalePrice2),
                            PreSalePrice1 = decimal.Parse(x.PreSalePrice1),
                            LowSalePrice = decimal.Parse(x.LowSalePrice),
                            PreBuyPrice5 = decimal.Parse(x.PreBuyPrice5),
                            PreBuyPrice4 = decimal.Parse(x.PreBuyPrice4),
                            PreBuyPrice3 = decimal.Parse(x.PreBuyPrice3),
                            PreBuyPrice2 = decimal.Parse(x.PreBuyPrice2),
                            PreBuyPrice1 = decimal.Parse(x.PreBuyPrice1),
                            EntryCode = x.EntryCode,
                            IsBaseUnitId = x.IsBaseUnitID.Equals("1"),
                            UnitRateSecond = null,
                            UnitRate = decimal.Parse(x.UnitRate),
                            RateType = int.Parse(x.RateType),
                            UId = int.Parse(x.UID),
                            FullName = x.UnitName,
                            UserCode = x.UnitName,
                            OldUnitid = mType == 1 ? null : (int?)int.Parse(x.UID),
                            __rowIndex = int.Parse(x.UnitNum),
                            IsUse = true,
                        });
                    });

                }
                // Stays -1 unless a stored assistant-unit row has RateType "1"; it is sent as
                // FloatUID.
                int OldUnitID = -1;
                if (mType == 3)
                {
                    DataTable dt1 = new DataTable();
                    //修改重新获取
                    dt1 = GetPtypeUnitPrice(objv.ZTDBName, objv.LoginID, int.Parse(objv.PID));
                    // Only the first returned row is used; it is appended after the request units,
                    // with OldUnitid set to its UId and __rowIndex set to its stored ID.
                    if (dt1.Rows.Count > 0)
                    {
                        Listpu.Add(new PTypeUnitEntity()
                        {
                            TopSalePrice = decimal.Parse(dt1.Rows[0]["TopSalePrice"].ToString()),
                            TopBuyPrice = decimal.Parse(dt1.Rows[0]["TopBuyPrice"].ToString()),
                            RetailPrice = decimal.Parse(dt1.Rows[0]["RetailPrice"].ToString()),
                            PreSalePrice10 = decimal.Parse(dt1.Rows[0]["PreSalePrice10"].ToString()),
                            PreSalePrice9 = decimal.Parse(dt1.Rows[0]["PreSalePrice9"].ToString()),
                            PreSalePrice8 = decimal.Parse(dt1.Rows[0]["PreSalePrice8"].ToString()),
                            PreSalePrice7 = decimal.Parse(dt1.Rows[0]["PreSalePrice7"].ToString()),
                            PreSalePrice6 = decimal.Parse(dt1.Rows[0]["PreSalePrice6"].ToString()),
                            PreSalePrice5 = decimal.Parse(dt1.Rows[0]["PreSalePrice5"].ToString()),
                            PreSalePrice4 = decimal.Parse(dt1.Rows[0]["PreSalePrice4"].ToString()),
                            PreSalePrice3 = decimal.Parse(dt1.Rows[0]["PreSalePrice3"].ToString()),
                            PreSalePrice2 = decimal.Parse(dt1.Rows[0]["PreSalePrice2"].ToString()),
                            PreSalePrice1 = decimal.Parse(dt1.Rows[0]["PreSalePrice1"].ToString()),
                            LowSalePrice = decimal.Parse(dt1.Rows[0]["LowSalePrice"].ToString()),
                            PreBuyPrice5 = decimal.Parse(dt1.Rows[0]["PreBuyPrice5"].ToString()),
                            PreBuyPrice4 = decimal.Parse(dt1.Rows[0]["PreBuyPrice4"].ToString()),
                            PreBuyPrice3 = decimal.Parse(dt1.Rows[0]["PreBuyPrice3"].ToString()),
                            PreBuyPrice2 = decimal.Parse(dt1.Rows[0]["PreBuyPrice2"].ToString()),
                            PreBuyPrice1 = decimal.Parse(dt1.Rows[0]["PreBuyPrice1"].ToString()),
                            EntryCode = dt1.Rows[0]["EntryCode"].ToString(),
                            IsBaseUnitId = dt1.Rows[0]["IsBaseUnitID"].ToString() == "1",
                            UnitRateSecond = null,
                            UnitRate = decimal.Parse(dt1.Rows[0]["UnitRate"].ToString()),
                            RateType = int.Parse(dt1.Rows[0]["RateType"].ToString()),
                            UId = int.Parse(dt1.Rows[0]["UId"].ToString()),
                            FullName = dt1.Rows[0]["FullName"].ToString(),
                            UserCode = dt1.Rows[0]["UserCode"].ToString(),
                            OldUnitid = int.Parse(dt1.Rows[0]["UId"].ToString()),
                            __rowIndex = int.Parse(dt1.Rows[0]["ID"].ToString()),
                            IsUse = true
                        });
                    }
                    DataTable dt2 = new DataTable();
                    dt2 = GetPtypeUnitFloat(objv.ZTDBName, objv.LoginID, int.Parse(objv.PID));
                    if (dt2.Rows.Count > 0)
                    {
                        // A row with RateType "1" supplies OldUnitID, and the last such row wins;
                        // every other row becomes an assistant unit for the save.
                        for (int i = 0; i < dt2.Rows.Count; i++)
                        {
                            if (dt2.Rows[i]["RateType"].ToString() == "1")
                            {
                                OldUnitID = int.Parse(dt2.Rows[i]["uid"].ToString());
                            }
                            else
                            {
                                lspa.Add(new PTypeAssistUnitEntity()
                                {
                                    UId = int.Parse(dt2.Rows[i]["uid"].ToString()),
                                    UnitRate = decimal.Parse(dt2.Rows[i]["UnitRate"].ToString()),
                                    IsBaseUnitID = dt2.Rows[i]["isbaseunit"].ToString() == "1",
                                    RateType = int.Parse(dt2.Rows[i]["RateType"].ToString())
                                });
                            }
                        }
                    }
                }

                // The service is resolved from the Manger container; SavePtype performs the actual
                // insert or update.
                var savePtypeAppService = Manger.Resolve<IPTypeAppService>();
                // Blank PID or BID become 0. When adding, PCID and BaseUnitId come from the
                // request, counters and ratios start at zero, and StockTypeid is 1. Otherwise
                // these values come from pTypeInfo. Entry codes are enabled only if some unit
                // supplied a code.
                SavePtypeInput req = new SavePtypeInput
                {
                    mType = mType,
                    ImportType = 1000,
                    ITID = 0,
                    Id = int.Parse(string.IsNullOrWhiteSpace(objv.PID) ? "0" : objv.PID),
                    ParId = objv.ParID,
                    PCID = mType == 1 ? int.Parse(objv.PCID) : pTypeInfo.PCID,
                    Bid = int.Parse(string.IsNullOrWhiteSpace(objv.BID) ? "0" : objv.BID),
                    PyCode = objv.PyCode,
                    UserCode = objv.PTypeCode,
                    FullName = objv.PTypeName,
                    Standard = objv.Standard,
                    Type = objv.Type,
                    Name = objv.Name,
                    TurnoverDays = mType == 1 ? 0 : pTypeInfo.TurnoverDays,
                    Validdays = mType == 1 ? 0 : pTypeInfo.Validdays,
                    Usefullifeday = mType == 1 ? 0 : pTypeInfo.Usefullifeday,
                    Integral = mType == 1 ? 0 : pTypeInfo.Integral,
                    ProducingArea = objv.Area,
                    IfUseEntryCode = dataEntryCodes.Count > 0,
                    IfUseGoodsNum = objv.UseBatch == "0" ? false : true,
                    IsService = mType == 1 ? IsServiceNo : pTypeInfo.IsService,
                    IfSerial = pTypeInfo.IfSerial,
                    Serialcount = pTypeInfo.Serialcount,
                    PQRatio = mType == 1 ? null : pTypeInfo.PQRatio,
                    PQType = mType == 1 ? 0 : pTypeInfo.PQType,
                    StockTypeid = mType == 1 ? 1 : pTypeInfo.StockTypeid,
                    CostingMethod = int.Parse(objv.CostingMethod),
                    IsCombinationProduct = false,
                    IsScaleweight = false,
                    ScaleWeightType = 0,
                    Comment = objv.Comment,
                    FloatUID = OldUnitID,
                    BaseUnitId = mType == 1 ? int.Parse(BaseUnitId) : pTypeInfo.BaseUnitId,
                    SaleUnitId = mType == 1 ? int.Parse(BaseUnitId) : pTypeInfo.SaleUnitId,
                    BuyUnitId = mType == 1 ? int.Parse(BaseUnitId) : pTypeInfo.BuyUnitId,
                    StockUnitId = mType == 1 ? int.Parse(BaseUnitId) : pTypeInfo.StockUnitId,
                    SaleAuxiliaryUnitId = "",
                    IsOutBuy = pTypeInfo.IsOutBuy,
                    IsSelfMade = pTypeInfo.IsSelfMade,
                    IsSubcontract = pTypeInfo.IsSubcontract,
                    BuyPeriod = pTypeInfo.BuyPeriod,
                    ProductionPeriod = pTypeInfo.ProductionPeriod,
                    SubcontractPeriod = pTypeInfo.SubcontractPeriod,
                    SubcontractTax = pTypeInfo.SubcontractTax,
                    WorkBID = pTypeInfo.WorkBID,
                    WID = pTypeInfo.WID,
                    FixedCostPrice = pTypeInfo.FixedCostPrice,
                    ItemTypeId = pTypeInfo.ItemTypeId,
                    SubcontractPrice = pTypeInfo.SubcontractPrice,
                    WithPic = objv.ImageList.Count > 0 ? true : false,
                };
                // Taxes are copied only when not adding; a new product keeps the SavePtypeInput
                // defaults.
                if (mType != 1)
                {
                    req.BuyTax = pTypeInfo.buytax;
                    req.SaleTax = pTypeInfo.saletax;
                };
                // Collections are attached after the initializer: units, entry codes and assistant
                // units come from the request and stored data, while stocks and the preset price
                // table come from pTypeInfo.
                req.EntryCodes = dataEntryCodes;
                req.Units = Listpu;
                req.BrandID = mType == 1 ? 0 : pTypeInfo.BrandID;
                req.Stocks = Stocks;
                req.AssistUnits = lspa;
                req.PresetpriceTable = pTypeInfo.PresetpriceTable;
                SavePtypeOutput output = savePtypeAppService.SavePtype(req);
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // A positive Id is the only success signal from SavePtype; on failure its Message
                // is passed back to the caller.
                if (output.Id > 0)
                {
                    if (mType == 1)
                    {
                        // The new product is re-read to obtain its generated Typeid, which is
                        // returned as PTypeID; for modifications the result dictionary stays
                        // empty.
                        pTypeInfo = GetPTypeInfoById(objv.ZTDBName, objv.LoginID, output.Id);
                        dic.Add("PID", output.Id.ToString());
                        dic.Add("PTypeID", pTypeInfo.Typeid);
                        dic.Add("CodeStatus", "0");
                        dic.Add("ChangeCode", "");
                    }
                    // Images are saved for both add and modify under the saved id. The cache entry
                    // is then refreshed with the new id when adding and the request PID otherwise.
                    AddImages(objv.ZTDBName, PictureType.Goods, mType, output.Id.ToString(), objv.ImageList);

                     
                    //更新商品信息缓存
                    BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", mType.Equals(1) ? output.Id.ToString() : objv.PID);
                    return new ExecuteResult(ApiCode.Success, "商品" + strMtype + "成功！", dic);
                }
                else
                {
                    // The timestamp is part of the logged message; the returned text adds
                    // SavePtype's own message.
                    Logger.Error("商品" + strMtype + "失败！" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    return new ExecuteResult(ApiCode.Error, "商品" + strMtype + "失败," + output.Message, dic);
                }
            }
            catch (Exception ex)
            {
                // Logger.Error returns an id; when it is not blank, it is appended so a caller can
                // quote it.
                string errID = Logger.Error("wlt接口：AddPTypeInfo/ModifyPType ,新增修改商品异常", ex);
                return new ExecuteResult(ApiCode.Error, "商品" + strMtype + "调用异常，请确认后重试!" + (errID.IsNotNullOrWhiteSpace() ? "异常ID：" + errID : ""));
            }
        }
        #region 根据id获取商品其他价格信息
        /// <summary>
        /// Loads one product plus its default stocks and its preset price table with per-unit
        /// gross-profit values. It throws when no visible product matches PID.
        /// </summary>
        private TB_Bas_Ptype GetPTypeInfoById(string ZTDBName, string LoginID, int PID)
        {
            var model = new TB_Bas_Ptype();
            StringBuilder sb = new StringBuilder();
            using (var server = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                sb.AppendLine(@" SELECT a.PID AS ID,a.typeId,a.ParId,a.BID,a.PyCode,a.UserCode,a.FullName,a.Standard,a.Type,assit.ProducingArea, ");
                sb.AppendLine("        a.IfUseEntryCode,a.IfUseGoodsNum,a.IsService,a.CostingMethod,assit.Comment,a.BaseUnitId,a.SaleUnitId, ");
                sb.AppendLine("        a.IsOutBuy,a.IsSelfMade,a.IsSubcontract,a.BuyPeriod,a.ProductionPeriod,a.SubcontractPeriod, ");
                sb.AppendLine("        a.SubcontractTax,a.WorkBID,a.WID,a.FixedCostPrice,a.ItemTypeId,a.SubcontractPrice,a.IfSerial,a.Serialcount,");
                sb.AppendLine("        a.BuyUnitId,a.StockUnitId,a.Name,a.WithPic,a.BrandID,a.PCID,a.TurnoverDays,a.ValidDays,a.UsefulLifeDay, ");
                sb.AppendLine(" \t   a.BuyTax,a.SaleTax,CAST(assit.Integral AS FLOAT) Integral,a.StockTypeid,a.PQType,a.PQRatio ");
                sb.AppendLine(" FROM dbo.Bas_PType a ");
                sb.AppendLine(" LEFT JOIN dbo.Bas_PType_Assist assit ON assit.PID = a.PID ");
               
                sb.AppendLine(" WHERE a.PID = @PID ");
                // Restricts the result to products whose typeId appears in F_TreeP for the given
                // login id; a product outside that set reads as not found.
                sb.AppendLine("       AND EXISTS(SELECT 1 FROM dbo.F_TreeP(@EID) WHERE TypeId = a.typeId); ");
                model = server.QueryFirstOrDefault<TB_Bas_Ptype>(sb.ToString(), new { EID = LoginID, PID = PID });

                // A null row means the product is deleted or out of scope, and the caller's catch
                // receives this message.
                if (model == null)
                {
                    throw new Exception("商品已被删除或不在管辖范围内!");
                }

                sb.Clear();
                // The inner join drops default-stock rows whose KID has no Bas_Stock row; the left
                // join yields an empty CargoFullName when no cargo type matches.
                sb.AppendLine(" SELECT pds.SID,pds.KID,pds.CargoID,st.FullName AS KFullName,ISNULL(ct.FullName,'') AS CargoFullName FROM dbo.Bas_PType_DefaultStock pds ");
                sb.AppendLine(" INNER JOIN dbo.Bas_Stock st ON st.KID = pds.KID ");
                sb.AppendLine(" LEFT JOIN dbo.Bas_CargoType ct ON ct.CargoID = pds.CargoID ");
                sb.AppendLine(" WHERE pds.PID =@PID ");
                model.Stocks = server.Query<PTypeDefaultStockEntity>(sb.ToString(), new { PID = PID }).ToList();

                // Takes the price-name settings with IDs 7 through 19 and renames their columns to
                // field and text for the price table.
                IHashObjectList presetpriceTable = server.Select("select ID,FiledName as field,SetName as text,LimitValue from Bas_PriceNameSet ps  where ps.Id between 7 and 19");
                IHashObjectList grossprofitratelist = server.Select("select * from Bas_PType_GrossProfitRate where pid=@PID", new { PID = PID });
                if (grossprofitratelist != null || grossprofitratelist.Count > 0)
                {
                    // For each price setting, every gross-profit row writes its value for that
                    // setting's column under the key uid + "profit". Example: field PreSalePrice1
                    // and a row with uid 5 store that row's PreSalePrice1 under "5profit". With no
                    // gross-profit rows, nothing is added.
                    foreach (var item in presetpriceTable)
                    {
                        string filed = item["field"].ToString();
                        foreach (var item2 in grossprofitratelist)
                        {
                            int uid = Convert.ToInt32(item2["uid"]);
                            item[uid.ToString() + "profit"] = item2[filed];
                        }
                    }
                }
                // The enriched settings list becomes the product's PresetpriceTable, which
                // AddPTypeInfo passes straight into the save request.
                model.PresetpriceTable = presetpriceTable.ToHashObjectList();
            }
            return model;
        }
       
        /// <summary>
        /// 获取特殊单位
        /// </summary> 
        private DataTable GetPtypeUnitFloat(string ZTDBName, string LoginID, int PID)
        {
            // Returns every assistant-unit row for the product; AddPTypeInfo splits these rows by
            // RateType.
            using (var server = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                // Every column is cast to varchar, so callers compare with strings such as "1" and
                // parse the numbers themselves.
                string sql = string.Format(@" SELECT cast(UnitRate as varchar) as UnitRate,cast(isbaseunit as varchar) as isbaseunit,cast(RateType as varchar) as RateType,cast(uid as varchar) as uid FROM dbo.Bas_PType_Unit_Assist WHERE PID=@PID ");
                return server.QueryDataTable(sql, new { PID = PID });
            }
        }
        /// <summary>
        /// 获取价格及基本信息
        /// </summary> 
        private DataTable GetPtypeUnitPrice(string ZTDBName, string LoginID, int PID)
        {
            // Returns the stored price row of the product's RateType 1 unit, together with that
            // unit's FullName and UserCode.
            using (var server = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                // The RateType=1 filter limits the result to that unit's price rows; ID is the
                // row's _id cast to text, and AddPTypeInfo uses it as __rowIndex.
                string sql = string.Format(@"  SELECT CAST(_id AS VARCHAR) ID ,pid,bpp.UID,CAST(RateType as varchar)RateType,UnitRate,CAST(IsBaseUnitID AS VARCHAR) AS IsBaseUnitID,EntryCode,CAST(IsMultipleEntryCode as VARCHAR)IsMultipleEntryCode,
                                                 PreBuyPrice1,PreBuyPrice2,PreBuyPrice3,PreBuyPrice4,PreBuyPrice5,
                                                 PreSalePrice1,PreSalePrice2,PreSalePrice3,PreSalePrice4,PreSalePrice5,PreSalePrice6,PreSalePrice7,PreSalePrice8,PreSalePrice9,PreSalePrice10,
                                                 RetailPrice,TopBuyPrice,TopSalePrice,LowSalePrice,ReferCostPrice,RecAmgSTypeBuyPrice,RecAmgSTypeSalePrice,MinBuyQty,
                                                 bpu.FullName,bpu.UserCode
                                                 FROM dbo.Bas_PType_Price bpp
                                                 JOIN Bas_PType_Unit bpu ON bpp.UID = bpu.UId
                                                 WHERE PID=@PID  AND RateType=1");
                return server.QueryDataTable(sql, new { PID = PID });
            }
        }
        /// <summary>
        /// 查看是否维修分类下
        /// </summary> 
        private bool getIsService(string ZTDBName, string LoginID, string parid)
        {
            // Defaults to false, so a parent class that is not found leaves the new product as not
            // a service.
            bool IsServiceNo = false;
            using (var server = Manger.Resolve<IDbContextFactory>().CreateString(ZTDBName))
            {
                string sql = string.Format(@"  SELECT IsService  FROM dbo.Bas_PType WHERE typeid=@parid");
                DataTable dt = server.QueryDataTable(sql, new { parid = parid });
                // Only the first matching row counts, and only when its IsService value reads as
                // the text "1".
                if (dt.Rows.Count > 0 && dt.Rows[0]["IsService"].ToString() == "1")
                {
                    IsServiceNo = true;
                }
            }
            return IsServiceNo;
        }
        #endregion
        #endregion
        #endregion
    }
}
