/*
 * Serves the loss bill page for bill type LOSE_VCHTYPE and exposes web methods that the page
 * calls. The constructor resolves two services and binds the bill-specific one to the loss type,
 * so that setup must happen before any other member runs. Initialize puts the bill into Context,
 * either loaded by id or newly built, together with a set of display flags taken from user
 * settings or fixed values. Most web methods hand their arguments straight to the shared public
 * service, while load, save, audit and pass go to the loss bill service. Save and Pass return
 * validation failures as results instead of exceptions, and GridColumnsConfig turns a per-user
 * rights table into column states.
 */
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Stocks.LoseBill;
using TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using Galbenia;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using System.Linq;
using Galbenia.Dependency;
using System.Data;
using System;

namespace TelriDor.Web.CoreModules.UI.Stocks.LoseBill
{
    [NeedLogin]
    [AuthorityProvider(typeof(LoseBillLimitValidator), LoseBillPagePowerItem.SeePage)]
    public class LoseBill : BillBaseController<LoseBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes { get { return BillType.LOSE_VCHTYPE; } }

        /// <summary>
        /// 业务逻辑接口对象属性
        /// </summary>
        public ILoseBillAppService LoseBillAppService { get; }

        /// <summary>
        /// 单据服务对象
        /// </summary>
        public IPublicAppService PublicAppService { get; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public LoseBill()
        {
            // The bill-specific service is bound to the loss type once, right after it is
            // resolved, so its later LoadBill, Save, Auditing and Pass calls act on loss bills
            // without needing a type argument. The public service is not bound, so the methods
            // that need a type pass BillTypes or a literal themselves.
            LoseBillAppService = base.Resolve<ILoseBillAppService>();
            LoseBillAppService.Bind(BillTypes);
            PublicAppService = base.Resolve<IPublicAppService>();
        }

        /// <summary>
        /// 初始化绑定到画面的方法
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // A positive bill id loads an existing bill. Zero or any negative id builds a new
            // header from the public service instead.
            if (base.pageParams.BillNumberId > 0)
            {
                // This reuses the LoadBill web method, so Context["Bill"] holds a LoseBillOutput
                // here but whatever NewBill returns in the other branch. Page code reading "Bill"
                // must cope with both shapes.
                LoseBillOutput bill = LoadBill(base.pageParams.BillNumberId);
                base.Context["Bill"] = bill;
            }
            else
            {
                // The literal type is the same value that BillTypes returns.
                base.Context["Bill"] = PublicAppService.NewBill(BillType.LOSE_VCHTYPE);
            }

            #region 菜单按钮控制

            //加样式 控制按钮是否显示
            if (base.pageParams.IsShow == 1)
            {
                // Only IsShow equal to 1 selects the alternate layout and hides the isshow
                // section. Every other value, including 0, keeps the default layout.
                base.Context["style"] = "MyFlexBlock";
                base.Context["isshow"] = false;
            }
            else
            {
                base.Context["style"] = "MyFlexBlock2";
                base.Context["isshow"] = true;

            }
            #endregion

            #region
            //是否开启双计量管理
            base.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;

            // Costing is passed through as the raw user setting. The Other Out page sets this key
            // to an empty string instead.
            base.Context["Costing"] = UserConfigSetting.Costing;

            //是否开启一品多码
            base.Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;

            //单据审核后，对单据的修改将在单据上以醒目方式显示。
            base.Context["RedWordColor"] = string.Empty;
            // Both red-word keys start empty on every load, including loads of existing bills.
            // Nothing in this method fills them from the bill.
            base.Context["RedWord"] = string.Empty;

            // Changing the employee on a bill is offered only to non-admin users, and only when
            // the setting allows it. For example, setting on and IsAdmin false gives true, while
            // an admin always gets false whatever the setting is.
            base.Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            //是否启序列号管理
            base.Context["IfUseSerial"] = true;
            // Cargo space and free items come straight from user settings. The date and
            // goods-number flags below each need their setting and also
            // AllowDateGoodsnumberCosting to be true. Because && short-circuits, that service call
            // is skipped whenever the setting is off.
            base.Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            base.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;

            //判断是否有权限使用效期
            base.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            //判断是否有权限使用保质期
            base.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            //判断是否有权限使用生产批号
            base.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();

            //单据货品列表 辅助数量可见性
            base.Context["IsUnitAccoutQtyVisible"] = UserConfigSetting.DoubleUnit;
            //表格辅单位可见权限处理
            base.Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit && !UserConfigSetting.IfUseEntryCodeEXT;
            //是否显示"审批流程(正常)的日志其他操作请参见审批日志"按钮 
            base.Context["ShowAuditBillProcess"] = false;
            //是否显示“允许打印”
            base.Context["ShowPrintOrder"] = true;
            //是否显示“序列号清单”选项
            base.Context["SerialPrintVisible"] = false;
            //序列号清单打印时的下拉选项
            base.Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint();
            //是否显示“改用扫描枪录入完毕时查询账户资料”选项
            base.Context["QueryAtypeVisible"] = true;
            //结案按钮是否可用 
            base.Context["CloseVisible"] = false;
            //表格只读
            base.Context["GridReadOnly"] = false;
            //是否启用序列号管理
            base.Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            //是否是POS单据
            base.Context["IsPosBill"] = false;
            //单据是否已审核
            base.Context["IsPass"] = false;
            //是否启用售后服务
            base.Context["bswx"] = false;
            //获取账户币种
            base.Context["Currencies"] = PublicAppService.GetAccountCurrency();
            //账面数量可见性
            base.Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;

            //是否开启虚拟库存数量
            base.Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            //是否开启运费 
            base.Context["ShowShareFee"] = false;
            //是否开启 单据表头显示“未结余额”
            base.Context["ShowNoCompleteQty"] = false;
            // 是否显示表头“备注”列
            base.Context["ShowGridComment"] = true;
            //初始化运输模块信息
            base.Context["IsUserTransport"] = UserConfigSetting.UseTransport;
            //是否已经审核
            base.Context["IfAudt"] = false;
            // Several keys in this block are fixed literals rather than values read from the
            // loaded bill. IsPass, IfAudt and CloseVisible stay false even when an existing bill
            // id was given.
            base.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            #endregion
        }

        #region 刷新UI
        /// <summary>
        /// 保存成功后刷新UI
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // A new header is built from the values the page sent and returned unchanged. No
            // fields are copied back afterwards, unlike the Other Out page's version, which
            // restores its in/out type.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public LoseBillOutput LoadBill(long billnumberId)
        {
            // The service is already bound to the loss type, so only the id is passed. The Other
            // Out service's LoadBill also takes the bill type.
            return LoseBillAppService.LoadBill(billnumberId);
        }

        #endregion
        #region 方法
        /// <summary>
        /// 判断是否打印提示
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps the page's draft flag onto the service's action code. A draft (1) becomes 0,
            // and any other value, such as 0 or 2, becomes 1.
            int action = 0;
            if (draft == 1)
            {
                action = 0;
            }
            else
            {
                action = 1;
            }
            // billtype comes from the client as an int and is not checked against this page's
            // type.
            return PublicAppService.IsPrintTipRequired(billtype, action);
        }
        /// <summary>
        /// 查询结算账户
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            // The bill type argument is the client's value, not BillTypes.
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        /// <summary>
        ///查询往来单位业务信息：期初应收应付 
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="sid"></param>
        /// <param name="cid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Pass-through of all four ids. Any checking of the ids is left to the public service.
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="bill"></param>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取经手人信息
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }
        /// <summary>
        /// 根据btype id查询获取btype集合
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }
        /// <summary>
        /// 查询货品默认仓（仓位）
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <param name="itemid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE)
        {
            // When the client leaves out billtype, it defaults to NOT_VCHTYPE rather than this
            // page's loss type.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 批量查询库存数量和虚仓库存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Calls the single-argument overload. The Other Out page calls this method with an
            // extra false argument.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList);
        }
        /// <summary>
        /// 查询操作员信息
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }

        /// <summary>
        /// 出库商品批号
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }
        /// <summary>
        /// 根据fullname查询 账户可否继续往下用
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullnames"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 查询货品价格
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        /// <summary>
        /// 获取货品单位
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Unit lookup is tied to the loss type literal, so units come back as configured for
            // loss bills.
            return PublicAppService.GetPtypeUnitInfo(pid, BillType.LOSE_VCHTYPE);
        }

        /// <summary>
        /// 选择货品后的数据读取
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // Returns a list because a single chosen item can expand into several detail rows.
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }


        /// <summary>
        /// 获取促销单数量
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        /// <summary>
        /// 表体数据查询输入函数
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            // The query object carries all filters, and this method adds no bill type to it.
            return PublicAppService.GetSerialInfos(serialParam);
        }

        /// <summary>
        /// 获取货品成本
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            // Cost is requested for a goods id, warehouse id and decimal quantity. The Other Out
            // page also exposes GetStockCostPrice, which takes an int quantity.
            return PublicAppService.GetCostPrice(PID, KID, Qty);
        }

        /// <summary>
        /// 根据进制小数位获取单位
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="muid"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }

        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            // Looks up goods codes from free text typed on the page.
            return PublicAppService.GetPTypeCode(inputCode);
        }

        /// <summary>
        /// 选择货品按货品带出序列号
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            // Stored in a local and returned unchanged; nothing else happens in between.
            var result = PublicAppService.GetSerialPtypeData(serialin);

            return result;
        }
        /// <summary>
        /// 单头辅助信息
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // The same object type is sent in and returned, filled in by the service.
            return PublicAppService.GetBillAssist(billAssist);
        }
        #endregion

        #region 单据审核

        [WebMethod]
        public BillResultOutput Auditing(LoseBillInput loseBill)
        {
            // Unlike Save and Pass, there is no catch here, so a ValidationException from auditing
            // reaches the caller as an exception.
            return LoseBillAppService.Auditing(loseBill);
        }
        #endregion

        #region 单据保存
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="loseBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthorityAttribute(LoseBillPagePowerItem.SaveDraft)]
        [BillOperationLogAttribute(BillOperationType.Modify)]
        public BillResultOutput Save(LoseBillInput loseBill)
        {
            // Only ValidationException is caught. Any other exception from the service still
            // propagates to the caller.
            try
            {
                return LoseBillAppService.Save(loseBill);
            }
            catch (ValidationException ex)
            {
                // Errors from every failed object are flattened into one list and wrapped as a
                // result. For example, two objects with two errors and one error give a result
                // carrying three errors.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }


        #endregion

        #region 反审核
        //反审核
        [WebMethod]
        [BillOperationLogAttribute(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(LoseBillInput loseBill)
        {
            // The bill id comes from the input, but the type is always the loss literal. This
            // differs from the Other Out page, which takes the type from the client.
            RevokeAuditParams revokeParams = new RevokeAuditParams();
            revokeParams.BillnumberID = loseBill.BillNumberId;
            revokeParams.BillType = BillType.LOSE_VCHTYPE;
            // The revoke is recorded against the signed-in user's EID from the session.
            revokeParams.EID = SessionManager.EID;
            // The auditing provider is resolved on each call, not kept in a field.
            return base.Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeParams);
        }

        [WebMethod]
        public bool IsContainAudit(LoseBillInput loseBill)
        {
            // Same parameter shape as revoking, but with no EID set, because this only asks the
            // provider whether the bill has been referenced.
            RevokeAuditParams revokeParams = new RevokeAuditParams();
            revokeParams.BillnumberID = loseBill.BillNumberId;
            revokeParams.BillType = BillType.LOSE_VCHTYPE;
            return base.Resolve<IBillAuditingProvider>().IsContainAudit(revokeParams);
        }
        #endregion

        #region 单据批量辅助查询
        /// <summary>
        /// 批量查询商品虚仓
        /// </summary>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Virtual stock only. The combined method above also returns the normal stock
            // quantity.
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }
        #endregion

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <returns></returns>
        /// <param name="loseBill">模型</param>
        [WebMethod]
        [MethodAuthority(LoseBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(LoseBillInput loseBill)
        {
            try
            {
                // Posting follows the same error handling as Save: validation errors come back as
                // a result, and everything else throws.
                return LoseBillAppService.Pass(loseBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 基础资料弹窗
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // Returns object because the payload depends on the type string sent by the page.
            return PublicAppService.GetBaseData(typeid, type);
        }
        /// <summary>
        /// 获取表格列数据
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Columns with no matching row are left out of the collection.
            FxGridColumnsConfigCollection collection = new FxGridColumnsConfigCollection();
            //从数据库获取列数据信息
            System.Data.DataTable dtCol = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // Only these eight column names are affected. Rows for any other column are ignored.
            List<string> fields = "mqty,qty,conversionrelationship,floatunitrate,floatunit,floatqty,remarks,accountqty".Split(',').ToList();
            // A null table yields an empty collection, and no default rule applies in that case.
            if (dtCol != null)
            {
                for (int i = 0; i < dtCol.Rows.Count; i++)
                {
                    string strField = dtCol.Rows[i][0].ToString();
                    string cFlag = dtCol.Rows[i][1].ToString();
                    // Rows with a null or empty control value are skipped. A non-numeric value
                    // makes Convert.ToInt32 throw, and the exception propagates.
                    if (!string.IsNullOrEmpty(cFlag))
                    {
                        int flag = Convert.ToInt32(cFlag);
                        if (fields.Contains(strField))
                        {
                            // A flag of 1 hides the column in both states, and 2 makes it
                            // read-only in the first state and hidden in the second. Any other
                            // number adds nothing. For example, the row ("qty","2") adds qty as
                            // ReadOnly/Hidden, while ("price","1") is ignored because price is not
                            // listed.
                            if (flag == 1)
                            {
                                collection.Add(strField, DatafieldStatus.Hidden, DatafieldStatus.Hidden);
                            }
                            else if (flag == 2)
                            {
                                collection.Add(strField, DatafieldStatus.ReadOnly, DatafieldStatus.Hidden);
                            }
                        }
                    }
                }
            }

            return collection;
        }

        #region 进销存专有
        /// <summary>
        /// 根据page调用的页面
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            //是否是初始化
            PublicAppService._IsIni = param.GetValue("IsIni", false);

            // The IsIni flag is stored on the shared public service before NewBill runs, and it
            // stays set on that instance for any later call made through it.
            return PublicAppService.NewBill(BillTypes);
        }

        #region 单据扫描功能
        /// <summary>
        /// 扫描功能点击单据箭头方法
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to -1 for the bill id, 1 for the direction flag and false for
            // the initial-data flag. The "falg" spelling must match the key the page sends.
            long billID = param.GetValue("billNumberID", -1L);
            int Flag = param.GetValue("falg", 1);
            bool _IsIni = param.GetValue("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billID, Flag, _IsIni);
        }
        #endregion 单据扫描功能

        #endregion 进销存专有
    }
}
