/*
 * Handles "other inbound" bills at the application layer. Save and Pass share one path: validate
 * the input, run the optional value handler, normalize the header through PrepareData (summary,
 * maker, totals, cargo), map the DTO to a domain entity, then hand it to the domain service.
 * LoadBill maps a stored bill to output and adds user-defined columns, serial columns, assistant
 * units and stock quantities to each detail row. Auditing verifies the bill for audit submission,
 * logs the submission, records the maker's audit action, and can call Pass to post the bill
 * automatically. When Pass sees an all-modify request, it calls LoadBill to rebuild the old bill.
 */
using Castle.Core;
using System;
using System.Web;
using TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Logger;
using TelriDor;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Config;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.BillPublicService.Serial;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using System.Collections;
using TelriDor.Web.Models.Bill.OtherBills;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.Auditing;
using LogType = TelriDor.Web.Logger.BillOperationLog.BillOperationType;

namespace TelriDor.Web.CoreModules.Application.Stocks.OtherInBill
{

    /// <summary>
    /// 其他入库--应用服务层
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class OtherInBillAppService : BillBaseAppService, IOtherInBillAppService
    {
        /// <summary>
        /// 其他入库--领域服务层
        /// </summary>
        public IOtherInBillDomainService OtherInBillDomainService { get; }

        /// <summary>
        /// 单位系数、零售价、库存数量等助手
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// mapper映射器
        /// </summary>
        public Galbenia.AutoMappers.ICreateMapper mapper { get; set; }

        /// <summary>
        /// Takes over posting in Pass when the input is an all-modify request; it is set from the
        /// constructor argument.
        /// </summary>
        protected OtherInBillAllModifyProvider otherInBillAllModifyProvider;

        /// <summary>
        /// 商品辅计量单位服务
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;

        /// <summary>
        /// 单据应用助手
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// 构造函数
        /// 实例化业务单据配置对象，公共输入验证对象
        /// 实例化领域层对象
        /// </summary>
        /// <param name="billAppConfig"></param>
        public OtherInBillAppService(IBillAppConfiguration billAppConfig, OtherInBillAllModifyProvider otherInBillAllModifyProvider)
            : base(billAppConfig)
        {            
            // These services are resolved from the IoC container rather than injected; the mapper
            // is read from the configuration the base class holds.
            OtherInBillDomainService = IocManager.Resolve<IOtherInBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            mapper = base.Configuration.Maper;
            // Used only by Auditing to copy user-defined header and detail values into the
            // auditing parameters.
            billAppUtils = new BillAppUtils(this.Logger, defineManager, Configuration.DBFactory, session);
            this.otherInBillAllModifyProvider = otherInBillAllModifyProvider;
        }

        /// <summary>
        /// 其他入库的保存接口
        /// </summary>
        /// <param name="input">接口传入对象</param>
        /// <returns>统一输出对象包装内容</returns>
        public BillResultOutput Save(OtherInBillInput input)
        {
            #region 输入不合法 则返回错误信息

            // Invalid input is returned as its own result before any value handling, mapping or
            // domain call runs.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            #endregion

            try
            {
                //处理值类型对象
                if (ValueHandler != null)
                {
                    // The value handler is optional; when present it processes the input before
                    // PrepareData reads quantities and totals.
                    ValueHandler.HandleObject(input);
                }

                //单据表头的赋值、业务校验
                PrepareData(input);

                //根据系统配置，创建往来单位对象、往来单位接口对象
                BtypeWithBillServiceConfiguration btypeWithBillService_configuration = new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay);
                // The service must be initialized with the third-party-pay setting before
                // CheckBIDEqDealBID is called.
                BtypeWithBillService btypeWithBillService = new BtypeWithBillService();
                btypeWithBillService.Initialize(btypeWithBillService_configuration);

                //如果供应商对象与往来单位对象必须相等，则返回错误信息
                ResultInfo resultInfo = btypeWithBillService.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
                // A null DealBID or BID is passed to the check as 0; a failed check stops the save
                // with the check's message.
                if (!resultInfo.IsSuccess())
                {
                    return BillResultOutput.Failed(resultInfo.Msg);
                }

                //Dto映射领域对象
                OtherInBillEntity otherinBillEntity = mapper.Map<OtherInBillEntity>
                                           (input, expression =>
                                           {
                                               // Attribute maps are registered for the header,
                                               // detail and both user-defined DTO types, so nested
                                               // rows and user-defined values map into the entity.
                                               expression.CreateAutoAttributeMaps(typeof(OtherInBillInput));
                                               expression.CreateAutoAttributeMaps(typeof(OtherInBillInputDetail));
                                               expression.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                                               expression.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                                           });

                //调用领域层保存方法
                BillHandleResult billHandleResult = OtherInBillDomainService.Save(otherinBillEntity);

                #region 出现业务错误 则返回结果对象

                // Any non-null result, success or business error, is wrapped unchanged; only a
                // null result is treated as a failed save and logged.
                if (billHandleResult != null)
                {
                    return new BillResultOutput(billHandleResult);
                }

                #endregion

                Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch(BillHandleResultException ex)
            {
                // This exception carries a ready-made handle result, which is returned as a normal
                // output instead of the generic exception message.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                //处理未知异常
                string exceptionId = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                // Logger.Error returns an exception ID; it is appended to the message only when
                // non-empty.
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(exceptionId) ? $"异常ID：{exceptionId}" : string.Empty));
            }


        }

        /// <summary>
        /// 根据Id加载单据对象
        /// </summary>
        /// <param name="billnumberid">单据Id</param>
        /// <param name="billType">单据类型</param>
        /// <returns>其他入库的Output对象</returns>
        public OtherInBillOutput LoadBill(long billnumberid, int billType)
        {

            //OtherInBillOutputEntity对象
            var otherInBillOutputEntity = OtherInBillDomainService.LoadBill(billnumberid, billType);


            //OtherInBillOutput对象
            OtherInBillOutput otherInBillOutput = mapper.Map<OtherInBillOutput>(otherInBillOutputEntity);

            /*
             * 处理用户自定义-表头、表体数据
             */
            //表体数据
            List<OtherInBillDetailOutput> Details = otherInBillOutput.Details;

            //页面参数实例化
            QueryBillUserDefineDataProvider _userDefineProvider = new QueryBillUserDefineDataProvider();
            //表头列绑定
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                // The index query reads header keys from the loaded output; note that KId is
                // filled from KOutID.
                QueryBillSelectorIndexDto _indexUserDefineProvider = new QueryBillSelectorIndexDto();
                _indexUserDefineProvider.BId = otherInBillOutput.BID;
                _indexUserDefineProvider.BillNumberId = otherInBillOutput.BillNumberID;
                _indexUserDefineProvider.BillType = otherInBillOutput.BillType;
                _indexUserDefineProvider.DealBId = otherInBillOutput.DealBID;
                _indexUserDefineProvider.DId = otherInBillOutput.DID;
                _indexUserDefineProvider.EId = otherInBillOutput.EID;
                _indexUserDefineProvider.KId = otherInBillOutput.KOutID;
                // Binds user-defined header columns into the output inside a DbContext scope,
                // which is disposed right after the binding.
                _userDefineProvider.UserDefineIndexDataBind(_indexUserDefineProvider, otherInBillOutput);
            }

            //提取用户自定义列详情数据
            QueryBillUserDefineDetailsDto _detailsUserDefineProvider = new QueryBillUserDefineDetailsDto();
            _detailsUserDefineProvider.BillNumberId = otherInBillOutput.BillNumberID;
            _detailsUserDefineProvider.BillType = otherInBillOutput.BillType;
            // User-defined detail data is fetched once for the whole bill and then matched to each
            // row inside the loop below.
            IList<BillUserDefineEntity> getDetails = _userDefineProvider.GetDetailsData(_detailsUserDefineProvider);

            /*
             * 处理序列号
             */
            //提取序列号设置列
            SerialProvider serPro = new SerialProvider();
            // Serial column settings are fetched once per bill, with the bill number passed as a
            // string.
            IList<TelriDor.Web.Models.Serial.SerialDto> serialList = serPro.GetSerialColumns(new SerialProvider_InParams
            {
                BillNumberId = otherInBillOutput.BillNumberID.ToString(),
                billtype = otherInBillOutput.BillType
            });

            // With no detail rows, the stock and assistant-unit lookups are skipped and the output
            // is returned as mapped.
            if (Details.Count > 0)
            {
                //提取商品库存
                Dictionary<int, PtypeStockDto> stockData = MultGoodsStocksQTYAndVirtualStockQty(otherInBillOutput);

                // Assistant units are returned keyed by product ID, so rows sharing a PID share
                // the same unit list.
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billnumberid, billType);
                Details.ForEach(item =>
                {

                    //表体列绑定
                    _userDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item);

                    //序列列绑定
                    serPro.SetSerialColumns(serialList, item,0);
                    //辅计量单位
                    List<Models.Bill.Assistant> listUnits = new List<Models.Bill.Assistant>();
                    // Rows whose PID has no entry keep whatever assistant-unit values the mapping
                    // gave them.
                    if (assistant.TryGetValue(item.PID, out listUnits))
                    {
                        item.CustomAssistantUnits = listUnits;
                        // Converts the row's Qty into a display in the custom assistant units.
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, listUnits);
                    }
                    PtypeStockDto stock = null;
                    // Stock results are keyed by the detail row ID (see
                    // MultGoodsStocksQTYAndVirtualStockQty), so each row picks up its own
                    // available and accounting quantities.
                    if (stockData.TryGetValue(item.ID, out stock))
                    {
                        //可用数量
                        item.VirtualstockQty = stock.VirtualStockQTY;

                        //会计数量
                        item.AccountQty = stock.AccountQTY;
                    }


                });
            }

            // The same object that was mapped from the domain entity is returned, with the
            // enrichments applied in place.
            return otherInBillOutput;
        }

        #region 单据过账

        /// <summary>
        /// 其他入库-过账
        /// </summary>
        /// <param name="input">接口传入对象</param>
        /// <returns>统一输出对象包装内容</returns>
        public BillResultOutput Pass(OtherInBillInput input)
        {
            // Same guard as Save: invalid input returns its own result untouched.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                //处理值类型对象
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }

                // PrepareData runs before the all-modify branch, so the new bill passed to the
                // provider already has its summary, maker, totals and cargo set.
                PrepareData(input);


                //全单整单修改 过账逻辑，入参是新的单据，构建出旧单据
                if (input.IsAllModify)
                {
                    // For an all-modify request, the bill currently stored under the same
                    // BillNumberID is loaded as the old bill and mapped back into input shape.
                    OtherInBillOutput oldbill = LoadBill(input.BillNumberID, (int)input.BillType);

                    // Explicit header and detail maps are used here because the source is an
                    // output DTO, not the attributed input types mapped elsewhere.
                    OtherInBillInput oldinbill = mapper.Map<OtherInBillInput>(oldbill, expression =>
                    {
                        expression.CreateMap<OtherInBillOutput, OtherInBillInput>();
                        expression.CreateMap<OtherInBillDetailOutput, OtherInBillInputDetail>();
                    });
                    // The provider receives both bills: the new one as input and the old one in
                    // AllModifyInput; the domain Pass below is not called on this path.
                    input.AllModifyInput = oldinbill;
                    return otherInBillAllModifyProvider.AllModify(input);
                }


                //Dto映射领域对象
                OtherInBillEntity otherinBillEntity = mapper.Map<OtherInBillEntity>
                                           (input, expression =>
                                           {
                                               expression.CreateAutoAttributeMaps(typeof(OtherInBillInput));
                                               expression.CreateAutoAttributeMaps(typeof(OtherInBillInputDetail));
                                               expression.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                                               expression.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                                           });
                                 

                //调用领域层保存方法 过账接口
                BillHandleResult BillHandleResult = OtherInBillDomainService.Pass(otherinBillEntity);
                //如果返回过账结果
                if (BillHandleResult != null)
                {
                    return new BillResultOutput(BillHandleResult);
                }

                // A null result from the domain is logged with the bill code and reported as a
                // generic posting failure.
                Logger.Error("单据过账失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch(BillHandleResultException ex)
            {
                // As in Save, a carried handle result is returned as the output.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                //处理未知异常
                string exceptionId = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                // The exception ID, when the logger returns one, is included so the failure can be
                // traced in the log.
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(exceptionId) ? $"异常ID：{exceptionId}" : string.Empty));
            }
        }

        #endregion

        #region 单据操作

        /// <summary>
        /// 其他入库：红冲
        /// </summary>
        /// <param name="redWordParamsInput">单据页面参数对象</param>
        /// <param name="skipconfirm">忽略确认询问</param>
        /// <returns>统一输出对象包装内容</returns>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            // Red-word reversal is delegated entirely to BillAuditRedWord; skipconfirm is passed
            // through unchanged.
            BillAuditRedWord billAuditRedWordApp = new BillAuditRedWord();
            return billAuditRedWordApp.RedWord(redWordParamsInput, skipconfirm);
        }
        #endregion

        #region 辅助方法

        /// <summary>
        /// 组装数据
        /// </summary>
        /// <param name="input">输入对象</param>
        private void PrepareData(OtherInBillInput input)
        {
            //自动生成摘要
            input.Comment = AutoCreateComment(input.Comment,
                input.Details[0].FullName,
                input.EFullName);

            //处理制单人姓名重复，制单人字段为空的问题
            DealChecke(input);

            //计算表头金额
            CaculateMoney(input);
            // Cargo assignment runs last. Before it, the summary is built from Details[0] (so at
            // least one detail row is expected), the maker is resolved, and the totals are
            // computed.
            PacketCargoID(input);
        }

        /// <summary>
        /// 包装货位
        /// </summary>
        /// <param name="input">领域实体</param>
        private void PacketCargoID(OtherInBillInput input)
        {

            // 暂时这个代码只在内部发货使用
            if (input.ImportType != 1060)//内配发货
                return;
            // The cargo list is fetched once and searched in memory for every detail row.
            var cargoList = appService.GetCargoList();               

            foreach (var item in input.Details)
            {
                // A row matches a cargo entry only when PID, KID, GoodsNumber, ProduceDate and
                // ValidDate are all equal; the first match wins.
                var goods = cargoList.Where(s => s.PID == item.PID
                && s.KID == item.KID
                && s.GoodsNumber == item.GoodsNumber
                && s.ProduceDate == item.ProduceDate
                && s.ValidDate == item.ValidDate).FirstOrDefault();
                if (goods != null)
                {
                    item.CargoID = goods.CargoID;
                    item.CargoFullname = goods.CargoFullName;
                }
                else
                {
                    // Without a match, the warehouse's default cargo is used; KID is converted to
                    // int for this lookup.
                    CargoStockDto cargoGuarantee = appService.GetStockAndDefaultCargo(System.Convert.ToInt32(item.KID));
                    item.CargoID = cargoGuarantee.CargoID;
                    item.CargoFullname = cargoGuarantee.CargoFullName;
                }
            }


        }

        /// <summary>
        /// 自动生成摘要
        /// </summary>
        /// <param name="comment">摘要</param>
        /// <param name="fullname">货位在库商品</param>
        /// <param name="efullname">对方部门</param>
        /// <returns>摘要</returns>
        private string AutoCreateComment(string comment, string fullname, string efullname)
        {
            //摘要为空，启用自动生成摘要开关
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // Example: with an empty comment, the switch on, fullname "A" and efullname "B",
                // the result is "入库【A】等：B".
                return string.Format("入库【{0}】等：{1}", fullname, efullname);
            }

            //摘要不为空
            if (!string.IsNullOrEmpty(comment))
            {
                // A non-empty comment is kept as is, whether the auto-summary switch is on or off.
                return comment;
            }

            //其他
            return string.Empty;
        }

        /// <summary>
        /// 处理导入数据出现的制单人问题
        /// </summary>
        /// <param name="input">输入对象</param>
        private void DealChecke(OtherInBillInput input)
        {
            //导入的数据：制单人不为空，MakerName里面传入的是姓名，部分姓名在数据库中有重复，所以需要转换成实体ID
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                // Both values are filled by reference by FetchCheckeId; Maker and MakerName are
                // then overwritten with what it returns.
                int checkerID = 0;
                string checkerName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref checkerID, ref checkerName);
                input.Maker = checkerID;
                input.MakerName = checkerName;
            }
        }

        /// <summary>
        /// 表头汇总金额，合计数量
        /// </summary>
        /// <param name="input">输入对象</param>
        private void CaculateMoney(OtherInBillInput input)
        {
            // Totals are reset first. Auditing runs PrepareData and then Pass runs it again, so
            // without the reset the totals would be added twice.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            foreach (OtherInBillInputDetail detail in input.Details)
            {
                if (detail.Qty != null)
                {
                    // Quantity and amount are normalized in place with the ToQty and ToTotal
                    // extensions before they are summed.
                    detail.Qty = System.Convert.ToDecimal(detail.Qty).ToQty();
                }
                if (detail.Total != null)
                {
                    detail.Total = System.Convert.ToDecimal(detail.Total).ToTotal();
                }
                // A null Qty or Total counts as 0. Example: rows with Qty 2 and null give TotalQty
                // 2, and the null row stays null.
                input.TotalQty += detail.Qty ?? 0;
                input.TotalMoney += detail.Total ?? 0;
            }
        }

        #endregion
        /// <summary>
        /// Builds one stock query per detail row, tagged with the row ID, and returns the results
        /// keyed by that ID; a null dto or empty details gives an empty dictionary.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(OtherInBillOutput dto)
        {
            if (dto == null) return new Dictionary<int, PtypeStockDto>();
            var details = dto.Details;
            if (details == null || details.Count <= 0) return new Dictionary<int, PtypeStockDto>();
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            details.ForEach(item =>
            {
                PtypeStockDto plistitem = new PtypeStockDto();
                plistitem.__rowIndex = item.ID;
                plistitem.PID = item.PID;
                plistitem.BillType = dto.BillType;
                plistitem.SID = dto.SID;
                plistitem.KID = item.KID;
                plistitem.ItemID = item.ItemID;
                plistitem.ProduceDate = item.ProduceDate;
                plistitem.ValidDate = item.ValidDate;
                plistitem.CargoID = item.CargoID;
                plistitem.GoodsNumber = item.GoodsNumber;
                plistitem.BaseUnitID = item.UID;
                plistitem.MUID = item.MUID;
                plistitem.GoodsCostPrice = item.GoodsCostPrice;
                plist.Add(plistitem);
            });

            // ToDictionary throws on a duplicate key, so detail row IDs must be distinct for the
            // lookup in LoadBill to work.
            return appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);

        }


        #region 单据审核

        /// <summary>
        /// 其他入库：审核
        /// </summary>
        /// <param name="input">输入对象</param>
        /// <returns>统一输出对象包装内容</returns>
        public BillResultOutput Auditing(OtherInBillInput input)
        {
            // A null input is rejected with an error result that names the input type.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", nameof(OtherInBillInput))
                });
            }

            // Only a saved bill (BillNumberID greater than 0) can be submitted for audit.
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }
            // PrepareData runs before mapping, so the auditing parameters carry the resolved maker
            // and the recomputed totals.
            PrepareData(input);

            // A fresh AutoMapper configuration is built on each call, mapping the header and
            // detail types into the auditing parameter types.
            var config = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<OtherInBillInput, AuditingReasonParams>();
                configExpression.CreateMap<OtherInBillInputDetail, AuditingReasonDetailsParams>();
            });

            AuditingReasonParams param = config.CreateMapper().Map<AuditingReasonParams>(input);

            //表头列绑定
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, param.UserDefineIndex);

            //表体列绑定
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, param.UserDefineDetail);

            var BillAuditingProvider = IocManager.Resolve<IBillAuditingProvider>();
            var validateRes = BillAuditingProvider.SaveAuditingVerify(param);//单据提交审核-验证提交审核。（包括table MakerAuditRecord无记录校验/单据明细校验）
            // On a verification error, an error result is returned before any audit log is written
            // or any maker action is taken.
            if (validateRes.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = param.BillNumberId,
                    State = BillHandleState.Error,   //-1
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, validateRes.Msg)
                });
            }

            #region 记录单据审核日志
            // The submission is logged before MakerAudit runs, so it is recorded even when the
            // bill ends up needing manual audit.
            RecordBillOperationLog(
                input.BillNumberID,
                (int)input.BillType,
                input.BillCode,
                input.BillDate,
                input.DealBID ?? 0,
                input.BID ?? 0,
                input.EID ?? 0,
                input.DID ?? 0,
                input.TotalMoney ?? 0,
                LogType.Auditing,
                true); //审核（提交审核）
            #endregion

            var billAuditingActionManager = IocManager.Resolve<IBillAuditingActionManager>();
            // A null Maker is sent as 0; the result's IfAudit tells whether the bill needs no
            // audit (AuditedPass) or is now under audit.
            var MakeTableSureRes = billAuditingActionManager.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker ?? 0
            });//制单员操作-审核动作，是设置为无需审核、还是设置为审核中

            if (validateRes.IsSuccess())
            {
                // Automatic posting requires all of these: verification success, maker action
                // success, AuditedPass, a non-draft bill, and the auto-pass limit setting enabled.
                if (MakeTableSureRes.IsSuccess() && MakeTableSureRes.IfAudit == IfAuditStatus.AuditedPass)//无需审核的单据，则自动过账
                {
                    #region 记录审核完成日志
                    RecordBillOperationLog(
                        input.BillNumberID,
                        (int)input.BillType,
                        input.BillCode,
                        input.BillDate,
                        input.DealBID ?? 0,
                        input.BID ?? 0,
                        input.EID ?? 0,
                        input.DID ?? 0,
                        input.TotalMoney ?? 0,
                        LogType.AuditedPass,
                        true);
                    #endregion
                    
                    //无需审核的单据，则自动过账
                    if (!input.Draft)
                    {
                        if (LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                        {
                            //执行自动过账操作
                            BillResultOutput _tempPass = Pass(input);
                            // A pass log is written only when posting returns WithOk, but the pass
                            // result is returned either way.
                            if (_tempPass.Result.Type == MsgType.WithOk)
                            {
                                #region 记录单据过账日志
                                RecordBillOperationLog(
                                    _tempPass.Result.BillNumberid,
                                    (int)input.BillType,
                                    input.BillCode,
                                    input.BillDate,
                                    input.DealBID ?? 0,
                                    input.BID ?? 0,
                                    input.EID ?? 0,
                                    input.DID ?? 0,
                                    input.TotalMoney ?? 0,
                                    LogType.Pass,
                                    false);
                                #endregion

                            }
                            // The audit status and the bill ID from the input are stamped onto the
                            // pass result before it is returned.
                            _tempPass.Result.AuditStatu = IfAuditStatus.AuditedPass;
                            _tempPass.Result.BillNumberid = input.BillNumberID;
                            return _tempPass;
                        }
                    }
                }
            }

            // The suffix is chosen in order: NotSet means no audit is needed; otherwise the same
            // success, non-draft and AuditedPass conditions mean audit completed; anything else
            // means the bill was submitted. The middle case can be reached here when auto-pass is
            // disabled.
            var passMsg = validateRes.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" :
                   !input.Draft
                   && validateRes.IsSuccess()
                   && MakeTableSureRes.IsSuccess()
                   && MakeTableSureRes.IfAudit == IfAuditStatus.AuditedPass ?
                    "\n 单据审核完成！" : "\n 单据已经提交审核！";

            #region 日志记录完成

            // On every non-error, non-auto-pass path, a success result is returned with the
            // verification message in MetaData.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = param.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = validateRes.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + passMsg
            });
            #endregion
        }

        #endregion

    }
}
