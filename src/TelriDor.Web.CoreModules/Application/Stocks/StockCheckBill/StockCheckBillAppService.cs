/*
 * Runs the application side of stock check bills. Save and Pass each return at once on an invalid
 * input. Otherwise they fill null members through the value handler, prepare the header (generated
 * summary, maker lookup), map the input to StockCheckBillEntity and hand it to the domain service.
 * A null result or any exception becomes a BillResultOutput instead of being thrown. LoadBill goes
 * the other way: it maps the stored bill to StockCheckBillOutput, then binds user-defined header
 * values, user-defined detail values and serial columns onto it.
 */
using TelriDor.Web.Core.Billings;
using System;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Validation;
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.ValueHandlers;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill
{
        [Interceptor(typeof(ParameterValidationInterceptor))]
    public class StockCheckBillAppService : BillBaseAppService, IStockCheckBillAppService
    {
        public IStockCheckBillDomainService StockCheckBillDomainService { get;}
        /// <summary>
        /// Taken from Configuration.Maper in the constructor; every mapping in this class goes
        /// through it, and the public setter lets it be replaced.
        /// </summary>
        public ICreateMapper mapper { get; set; }
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Only billAppConfig is injected; the domain service and the calculator are resolved from
        /// IocManager here, so both must be registered before this service is built.
        /// </summary>
        public StockCheckBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            StockCheckBillDomainService = IocManager.Resolve<IStockCheckBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            mapper = Configuration.Maper;
        }


        #region 业务方法：保存单据

        public BillResultOutput Save(StockCheckBillInput input)
        {
            BillResultOutput resultOutput = null;
            // An invalid input returns its own validation result before the value handler or
            // PrepareData can change it.
            if(!input.IsValid)
            {
                resultOutput = input.AsResult();
                return resultOutput;
            }

            try
            {
                // The null-conditional call skips null-member handling when no handler is set.
                ValueHandler?.HandleObject(input);
                // Runs before mapping so the generated comment and the looked-up maker reach the
                // entity. It reads Details[0], so an input without detail rows throws here and
                // ends in the general catch.
                PrepareData(input);

                var billEntity = mapper.Map<StockCheckBillEntity>(input, x =>
                {
                    // Auto attribute maps are created for the input type and for both user-defined
                    // DTO types it carries.
                    x.CreateAutoAttributeMaps( typeof(StockCheckBillInput));
                    x.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                    x.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                });
                
                var op = StockCheckBillDomainService.Save(billEntity);
                // A null from the domain service counts as failure: it is logged with the bill
                // code and a generic failure result is returned.
                if (op != null)
                {                
                    resultOutput = new BillResultOutput(op);
                }
                else
                {
                    Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    resultOutput = BillResultOutput.Failed("单据保存失败！");

                }

            }
            catch (BillHandleResultException ex)
            {
                // Domain rule failures carry their own HandleResult, which is returned as is.
                Logger.Error(input.BillCode, ex);
                resultOutput = new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an error code. When it is not empty it is appended to the
                // message, e.g. code 42 gives 单据保存失败！异常ID：42.
                var errorcode = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                resultOutput = BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(errorcode) ? "异常ID：" + errorcode : string.Empty));

            }
         
            return resultOutput;
        }

        #endregion


        #region 业务方法：过账单据

        /// <summary>
        /// Follows the same path as Save, but the mapped entity goes to the domain Pass and the
        /// messages speak of posting.
        /// </summary>
        public BillResultOutput Pass(StockCheckBillInput input)
        {
            BillResultOutput resultOutput = null;

            if (!input.IsValid)
            {
                resultOutput = input.AsResult();
                return resultOutput;
            }

            try
            {

                ValueHandler?.HandleObject(input);
                PrepareData(input);

                var billEntity = mapper.Map<StockCheckBillEntity>(input,x =>
                {
                     x.CreateAutoAttributeMaps(typeof(StockCheckBillInput));
                     x.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));                    
                     x.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                });

                var op = StockCheckBillDomainService.Pass(billEntity);
                if (op != null)
                {
                    resultOutput = new BillResultOutput(op);
                }
                else
                {
                    Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    resultOutput = BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                resultOutput = new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var errorcode = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                resultOutput = BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(errorcode) ? "异常ID：" + errorcode : string.Empty));

            }

            return resultOutput;
        }

        #endregion

        #region 业务方法：加载单据

        public StockCheckBillOutput LoadBill(long billNumberID)
        {
            var p = StockCheckBillDomainService.LoadBill(billNumberID);

            var returnDto = mapper.Map<StockCheckBillOutput>(p);
            QueryBillUserDefineDataProvider userDefineDataProvider = new QueryBillUserDefineDataProvider();
            // Only the user-defined header binding runs inside this context, which the using block
            // disposes afterwards. BId, DealBId and DId are sent as 0, and the employee and
            // warehouse come from the loaded bill.
            using (var uow = IocManager.Resolve<IDbContextFactory>().Create())
            {
                QueryBillSelectorIndexDto queryDto = new QueryBillSelectorIndexDto();
                queryDto.BId = 0;
                queryDto.BillNumberId = returnDto.BillNumberID;
                queryDto.BillType = returnDto.BillType;
                queryDto.DealBId = 0;
                queryDto.DId = 0;
                queryDto.EId = returnDto.EID;
                queryDto.KId = returnDto.KID;
                userDefineDataProvider.UserDefineIndexDataBind(queryDto, returnDto);
                
            }
            QueryBillUserDefineDetailsDto queryDetails = new QueryBillUserDefineDetailsDto();
            queryDetails.BillNumberId = returnDto.BillNumberID;
            queryDetails.BillType = returnDto.BillType;
            // Detail user-defined data and serial columns are each fetched once for the whole
            // bill, keyed by bill number and type, and then applied row by row below.
            var getDetails = userDefineDataProvider.GetDetailsData(queryDetails);

            SerialProvider serPro = new SerialProvider();
            var serialList = serPro.GetSerialColumns(new SerialProvider_InParams() { BillNumberId = returnDto.BillNumberID.ToString(), billtype = returnDto.BillType });

            var detailsList = returnDto.Details;
            if (detailsList.Count > 0)
            {
                // Each detail row gets its serial columns and its user-defined detail values from
                // the lists fetched above.
                detailsList.ForEach(item =>
                {
                    serPro.SetSerialColumns(serialList, item);
                    userDefineDataProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                });
            }
            return returnDto;
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 准备数据
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(StockCheckBillInput input)
        {
            //生成摘要
            input.Comment = AutoCreateComment(input.Comment,(int)input.BillType, input.Details[0].FullName, input.EFullName);
            //处理盘点人
            DealChecke(input);
            //计算表头合计
            CaculateMoney(input);
        }

        /// <summary>
        /// Returns a given comment unchanged. When the comment is empty and AutoCreateResume is on,
        /// it builds one from the first product name and EFullName: with fullname A and efullname
        /// B, OTHERINBILLL gives 入库【A】等：B, a stock check bill gets an empty string and any other
        /// type gives 出库【A】等：B. With the setting off, an empty comment stays empty.
        /// </summary>
        private string AutoCreateComment(string comment, int billtype, string fullname, string efullname)
        {
            var str = string.Empty;
            if ((string.IsNullOrEmpty(comment)) && UserConfigSetting.AutoCreateResume)
            {
                if (billtype == (int)BillType.OTHERINBILLL_VCHTYPE)
                {
                    str = string.Format("入库【{0}】等：{1}", fullname, efullname);
                }
                else if (billtype == (int)BillType.StockCheck_VCHTYPE)
                {
                    return string.Empty;
                }
                else
                {
                    str = string.Format("出库【{0}】等：{1}", fullname, efullname);
                }
                return str;
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        /// <summary>
        /// 盘点人
        /// </summary>
        private void DealChecke(StockCheckBillInput input)
        {
            // Only runs when a maker name was sent; otherwise Maker keeps whatever the input
            // carried.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                //制单人ID和制单人姓名传输到协处理方法里面
                int checkerID = 0;
                string checkerName = string.Empty;
                // FetchCheckeId fills both values through ref, starting from 0 and an empty
                // string, and both then replace the input's maker fields, the submitted name
                // included.
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref checkerID, ref checkerName);
                input.Maker = checkerID;
                input.MakerName = checkerName;
            }
        }
        /// <summary>
        /// 计算表头合计
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(StockCheckBillInput input)
        {

        }
        #endregion // 私有方法

    }
}
