/*
 * Backs the OverFlowBill bill page. Initialize either loads the bill named by the page parameters
 * or creates a new GET_VCHTYPE bill, then fills Context with the flags the page template reads.
 * The [WebMethod] members are the browser's entry points. Most of them pass their arguments
 * straight to IPublicAppService. Loading, saving, passing and auditing go to
 * IOverFlowBillAppService, which the constructor binds to the same bill type. RefreshPriceTotal
 * reads current cost prices from the database itself, and GridColumnsConfig turns the operator's
 * column rights into grid column statuses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Castle.MicroKernel;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models.Auditing;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Stocks.OverFlowBill
{
    /// <summary>
    /// Access needs a login and the SeePage power item, checked through OverFlowBillLimitValidator.
    /// Individual methods add their own power items on top of this.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(OverFlowBillLimitValidator), OverFlowBillPagePowerItem.SeePage)]
    public class OverFlowBill : BillBaseController<OverFlowBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Always returns GET_VCHTYPE. The constructor binds the app service with this value, and
        /// several methods pass it as the bill type.
        /// </summary>
        public BillType BillTypes
        {
            get
            {
                return BillType.GET_VCHTYPE;
            }
        }

        public IOverFlowBillAppService OverFlowBillAppService { get; }

        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Both services are resolved once for each controller instance. Every web method on that
        /// instance then uses them.
        /// </summary>
        public OverFlowBill()
        {
            OverFlowBillAppService = Resolve<IOverFlowBillAppService>();
            // The app service is bound to this page's bill type here. This happens before any
            // LoadBill, Save, Pass or Auditing call can reach it.
            OverFlowBillAppService.Bind(BillTypes);

            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // An id of 0 or below is taken to mean no existing bill, so a fresh bill header is
            // created instead.
            if (pageParams.BillNumberId > 0)
            {
                // This reuses the LoadBill web method, so the page's first render and a later
                // reload return the same OverFlowBillOutput shape.
                var result = LoadBill(pageParams.BillNumberId);

                Context["Bill"] = result;
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.GET_VCHTYPE);
            }


            // Only the value 1 selects MyFlexBlock with isshow false. Any other value, including
            // 0, gets MyFlexBlock2 with isshow true.
            if (pageParams.IsShow == 1)
            {
                this.Context["style"] = "MyFlexBlock";
                this.Context["isshow"] = false;
            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";
                this.Context["isshow"] = true;
            }

            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;

            Context["Costing"] = UserConfigSetting.Costing;

            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;

            Context["RedWordColor"] = "";

            Context["RedWord"] = "";

            // The operator may change the employee only when the BillEditEmployee setting is on
            // and the operator is not an admin.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;

            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;

            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;


            // The service check is called only when the user setting is true, because && stops
            // early. With all three settings on, it is called three times.
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();

            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();

            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();

            // The unit-code column is shown only with double units on and IfUseEntryCodeEXT off.
            Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit && !UserConfigSetting.IfUseEntryCodeEXT;

            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();

            Context["GridReadOnly"] = false;//是否完全只读

            Context["IsMngSerial"] = UserConfigSetting.mngSerial;

            Context["IsPass"] = false;
            Context["bywxp"] = false;
            Context["RefreshPrice"] = LimitSetting.LIMIT_LOSTGETBILL_ALLOWREFRESHPRICE;

            Context["ShowBillIsCustom"] = true;
            Context["ShowNoCompleteQty"] = false;
            Context["ShowGridComment"] = true;

            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty; //根据“生成单据立即冻结账存数量”设置，控制 账存 列是否可见
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock; //根据“采用虚仓管理”，控制 虚仓数量 列是否可见

            Context["ShowAuditBillProcess"] = false;

            Context["ShowPrintOrder"] = true; //打印顺序显示  

            Context["SerialPrintVisible"] = true; //显示序列号打印

            Context["AllowLendToSale"] = true;

            Context["QueryAtypeVisible"] = true;

            Context["CloseVisible"] = true;

            Context["ShowAfterPreference"] = true;

            Context["IfAudt"] = false;

            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;  //附件上传大小功能控制

            // Default price types are listed for the Output direction (1), with GoodsCostPrice
            // passed as the price name argument.
            Context["DefaultPrices"] = Resolve<PriceNameSetUtils>().GetStockPriceTypeList((int)BillIOType.Output, PriceNameEnum.GoodsCostPrice);

        }

        #region  供前台调用的Web方法

        /// <summary>
        /// 获取搜索值的基础数据
        /// </summary>
        [WebMethod()]
        public object GetBaseData(int typeid, string type)
        {
            return this.PublicAppService.GetBaseData(typeid, type);
        }



        /// <summary>
        /// 保存成功后刷新界面
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod()]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            var head = PublicAppService.NewBill(this.BillTypes, refreshparams);
            return head;
        }

        /// <summary>
        /// 获取某种单据的打印提示打印明细 draft 0正式单据，1 草稿单据
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod()]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            int proid = 0;
            // Only draft == 1 maps to status 0. Every other value, 0 included, is treated as a
            // confirmed bill and maps to EInstockStatus.Close (1).
            if (draft == 1)//草稿数据
            {
                proid = 0;
            }
            else
            {
                proid = (int)JalviTecData.EInstockStatus.Close; //已确认
            }
            return PublicAppService.IsPrintTipRequired(billtype, proid);
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod()]
        public OverFlowBillOutput LoadBill(long billnumberId)
        {
            // Initialize also calls this method, so any change to what LoadBill returns also
            // changes Context["Bill"].
            return OverFlowBillAppService.LoadBill(billnumberId);
        }

        [WebMethod()]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return this.PublicAppService.GetAtypeInfo(sid, billType);
        }

        [WebMethod()]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return this.PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [WebMethod()]
        public string GetBillCode(BillCodeDto bill)
        {
            return this.PublicAppService.GetBillCode(bill);
        }


        /// <summary>
        /// 根据往来单位id获取业务员信息
        /// </summary>
        [WebMethod()]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return this.PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        [WebMethod()]
        public BtypeDto GetBtypeInfo(int bid)
        {
            var result = this.PublicAppService.GetBtypeInfo(bid);
            return result;
        }

        [WebMethod()]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype)
        {

            return this.PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        [WebMethod()]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // The second argument is always false for this page. Callers cannot change it.
            return this.PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        [WebMethod()]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return this.PublicAppService.GetEmployeeInfo(eid);
        }


        [WebMethod()]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        [WebMethod()]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        [WebMethod()]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        [WebMethod()]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // The bill type is fixed here, so the client only sends the product id.
            var result = PublicAppService.GetPtypeUnitInfo(pid, BillType.GET_VCHTYPE);
            return result;
        }

        [WebMethod()]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            var result = PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
            return result;
        }

        [WebMethod()]
        public bool GetExistPromotionData()
        {
            var result = PublicAppService.GetExistPromotionData();
            return result;
        }

        [WebMethod()]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            var result = PublicAppService.GetPtypeMainDataEntry(dto, param);
            return result;
        }

        #region 序列号
        [WebMethod()]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }

        #endregion

        /// <summary>
        /// 取得商品成本单价
        /// </summary>
        [WebMethod()]
        public decimal GetStockCostPrice(int pid, int kid, int qty)
        {
            return PublicAppService.GetStockCostPrice(pid, kid, qty);
        }

        /// <summary>
        /// 根据辅助计量单位取得开单的默认单价
        /// </summary>
        [WebMethod()]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            var result = PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);

            return result;
        }


        /// <summary>
        /// 根据编码查询商品信息
        /// </summary>
        /// <param name="inputCode">输入编码</param>
        [WebMethod()]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        /// <summary>
        /// 删除表体行后调整单据辅助信息
        /// </summary>
        /// <param name="billAssist">单据辅助</param>
        [WebMethod()]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        #endregion


        #region 审核操作

        /// <summary>
        /// 当做验单操作。保存加审核
        /// </summary>
        /// <param name="overFlowBill"></param>
        /// <returns></returns>

        [WebMethod()]
        public BillResultOutput Auditing(OverFlowBillInput overFlowBill)
        {

            // This method does not catch ValidationException, unlike Save and Pass. A validation
            // failure here reaches the caller as an exception, not as a result.
            return OverFlowBillAppService.Auditing(overFlowBill);
        }

        #endregion

        #region 页面操作按钮

        /// <summary>
        /// 保存操作
        /// </summary>
        /// <param name="OverFlowBill"></param>
        /// <returns></returns>
        [WebMethod()]
        [MethodAuthority(OverFlowBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.保存草稿)]
        public BillResultOutput Save(OverFlowBillInput OverFlowBill)
        {

            // Only ValidationException is converted. Every error from every validated object is
            // flattened into one list and returned as a result. Any other exception propagates.
            try
            {
                return OverFlowBillAppService.Save(OverFlowBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 通过并保存
        /// </summary>
        /// <param name="OverFlowBill"></param>
        /// <returns></returns>
        [WebMethod()]
        [MethodAuthority(OverFlowBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Pass(OverFlowBillInput OverFlowBill)
        {

            try
            {
                // Handles errors the same way as Save. The SaveDraft and Pass power items and the
                // log types declared on these two methods differ.
                return OverFlowBillAppService.Pass(OverFlowBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod()]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(OverFlowBillInput OverFlowBill)
        {
            // The revoking employee is taken from the session, not from the client input. Only the
            // bill id comes from the request.
            var revokeAuditParams = new RevokeAuditParams()
            {
                BillnumberID = OverFlowBill.BillNumberId,
                BillType = BillType.GET_VCHTYPE,
                EID = SessionManager.EID
            };

            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAuditParams);
        }

        [WebMethod()]
        public bool IsContainAudit(OverFlowBillInput OverFlowBill)
        {

            // EID is left unset here, because this only asks whether the bill has audit records.
            var revokeAuditParams = new RevokeAuditParams()
            {
                BillnumberID = OverFlowBill.BillNumberId,
                BillType = BillType.GET_VCHTYPE,

            };

            return Resolve<IBillAuditingProvider>().IsContainAudit(revokeAuditParams);
        }

        #endregion

        /// <summary>
        ///  刷新价格
        /// </summary>
        [WebMethod()]
        public IHashObjectList RefreshPriceTotal(IList datas, bool refreshAll = true)
        {
            // One connection serves every row in the batch and is disposed when the method
            // returns, even if a row throws.
            using (var maindb = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                IHashObjectList map = new HashObjectList();
                // Rows that are null or empty are left out of the returned list. Other rows are
                // returned in input order, whether or not their price changed.
                foreach (IHashObject sd in datas)
                {
                    if (sd != null && sd.Count > 0)
                    {
                        var tparam = new SqlDbParameters();
                        // Convert.ToInt32 turns a null value into 0. A non-numeric value throws
                        // and aborts the whole batch.
                        tparam.Add("@chvPID", Convert.ToInt32(sd["pid"]));
                        tparam.Add("@chvKID", Convert.ToInt32(sd["kid"]));

                        IHashObjectList priceList = new HashObjectList();

                        // With refreshAll false, only rows whose price is 0 or missing are
                        // queried. Rows that already have a price keep it, and modify is not reset
                        // on them.
                        if (refreshAll)
                        {
                            priceList = maindb.Select("Web_GetNowCostPrice_in",
                                tparam);
                        }
                        else if (!refreshAll && sd.GetValue<decimal?>("price", (decimal)0) == (decimal)0)
                        {

                            priceList = maindb.Select("Web_GetNowCostPrice_in",
                                tparam);
                        }
                        // Only the first returned price row is used. An empty result leaves the
                        // row untouched.
                        if (priceList.Count != 0)
                        {
                            // A null cost price clears both price and total, so the grid shows
                            // blanks rather than zero.
                            if (priceList[0].GetValue<decimal?>("price") == null)
                            {
                                sd["price"] = null;
                                sd["total"] = null;
                            }
                            else
                            {
                                // A missing isbaseunitid flag counts as base unit. For other units
                                // the base cost is scaled: a cost of 5 with floatunitrate 12 gives
                                // price 60.
                                if (sd.GetValue<bool>("isbaseunitid", true))
                                {
                                    sd["price"] = priceList[0].GetValue("price", (decimal?)0);
                                }
                                else
                                {
                                    sd["price"] = priceList[0].GetValue("price", (decimal?)0) * sd.GetValue<decimal>("floatunitrate", 1);
                                }
                                // Total uses the price just written. Price 60 with qty 3 gives
                                // total 180, and a missing qty gives 0.
                                sd["total"] = sd.GetValue("price", (decimal?)0) * sd.GetValue<decimal>("qty", 0);
                            }
                            sd["modify"] = 0; //标识已经刷新价格;
                        }
                        map.Add(sd);
                    }
                }
                return map;
            }
        }

        /// <summary>
        /// 设置某些栏位是否隐藏、是否只读
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection configColls = new FxGridColumnsConfigCollection();

            // Returns one row per column for this grid config and operator. Column 0 is the field
            // key and column 1 is the right value. A null result yields an empty collection.
            var rows = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID); ;



            // Only these field keys are checked. Contains is case-sensitive, so keys must match
            // this lowercase spelling exactly.
            List<string> editList = "mqty,qty,conversionrelationship,floatunitrate,floatunit,floatqty,remarks,price,total".Split(',').ToList();
            if (rows != null)
            {
                for (int i = 0; i < rows.Rows.Count; i++)
                {
                    string key = rows.Rows[i][0].ToString();
                    string val = rows.Rows[i][1].ToString();
                    // Empty right values are skipped. A non-numeric value makes Convert.ToInt32
                    // throw, and no config is returned.
                    if (!string.IsNullOrEmpty(val))
                    {
                        int val2 = Convert.ToInt32(val);
                        if (editList.Contains(key))
                        {
                            //价格总额的权限控制
                            if (val2 == (int)GraspGridLimitRight.Hidden)
                            {
                                configColls.Add(key, DatafieldStatus.ReadOnly, DatafieldStatus.ReadOnly);
                            }
                            else if (val2 == (int)GraspGridLimitRight.Read)
                            {
                                configColls.Add(key, DatafieldStatus.Editable, DatafieldStatus.ReadOnly);
                            }
                        }
                    }
                }
            }


            return configColls;
        }

        /// <summary>
        /// 获取商品保质期天数
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod()]
        public int GetPtypeUsefullifeday(int pid)
        {
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }

        #region V14.0调整 新建单据

        /// <summary>
        /// 获取新单据返回值，通用主子页面调用
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod()]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The flag is set on the shared service before NewBill runs, so NewBill sees the value
            // from this request. It defaults to false when the parameter is missing.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return this.PublicAppService.NewBill(this.BillTypes);
        }

        /// <summary>
        /// 获取上张单据 下张单据 至取上张的时候假如没有则返回当前单据
        /// </summary> 
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod()]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // The defaults are billNumberID -1, falg 1 and IsIni false. The key "falg" must be
            // sent spelled exactly that way.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, falg, IsIni);
        }


        #endregion


    }
}
