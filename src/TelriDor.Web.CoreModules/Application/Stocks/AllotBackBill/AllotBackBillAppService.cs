/*
 * Loads, saves and posts allot-return bills. LoadBill fetches the bill entity from
 * AllotBackBillDomainService and maps it to DTOs with AutoMapper. It then fills each detail row
 * with serial columns, custom assistant units and stock figures. Save and Pass share one path:
 * check IsValid, let ValueHandler process the input if one is set, rewrite the comment in
 * PrepareData, map the input to AllotBackBillEntity and pass it to the matching domain call. A
 * null domain result, a BillHandleResultException or any other exception is logged and returned as
 * a BillResultOutput, so callers get a result object and not a thrown error.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;

using System.Linq;
using AutoMapper;
using Castle.Core;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.AllotModules;
using TelriDor.Web.Models.Serial;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill
{
    /// <summary>
    /// Castle's Interceptor attribute places ParameterValidationInterceptor around calls on this
    /// class when the container builds it.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class AllotBackBillAppService : BillBaseAppService, IAllotBackBillAppService
    {
        public IAllotBackBillDomainService AllotBackBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// Used only in LoadBill, to look up custom assistant units by PID and to convert a row
        /// quantity into them.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;

        /// <summary>
        /// The configuration goes to the base class. The three services come from IocManager rather
        /// than constructor parameters, so their registrations must already exist when this service
        /// is built.
        /// </summary>
        public AllotBackBillAppService(TelriDor.Web.Core.Billings.IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            AllotBackBillDomainService = IocManager.Resolve<IAllotBackBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
        }

        #region 加载单据

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public AllotBackBillOutput LoadBill(long billNumberID)
        {
            #region 定义 Map映射

            // A new configuration is built on every call. It maps the header and detail output
            // types by matching property names, which lets AutoMapper map the nested Details list
            // along with the header.
            var tableMapperConfig = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<AllotBackBillOutputEntity, AllotBackBillOutput>();
                configExpression.CreateMap<AllotBackBillDetailOutputEntity, AllotBackBillDetailOutput>();
            });
            #endregion

            #region 执行
            // The domain service returns the stored bill as AllotBackBillOutputEntity, and the
            // mapper converts it to the DTO returned here.
            var output = AllotBackBillDomainService.LoadBill(billNumberID);

            var dto = tableMapperConfig.CreateMapper().Map<AllotBackBillOutput>(output);
            var dtoDetails = dto.Details;
            // Serial columns are fetched once per bill, keyed by the bill number ID as a string
            // plus the bill type, and then applied to each row at the SetSerialColumns call inside
            // the loop.
            SerialProvider serPro = new SerialProvider();
            var serialList = serPro.GetSerialColumns(new SerialProvider_InParams()
            {
                BillNumberId = dto.BillNumberID.ToString(),
                billtype = dto.BillType
            });
            // The stock and assistant lookups run only when the bill has rows. Details is read
            // without a null check, so mapping must leave it non-null.
            if (dtoDetails.Count > 0)
            {
                // The result is keyed by each row's ID, so the loop below can match stock figures
                // back to rows.
                var stockData = this.MultGoodsStocksQTYAndVirtualStockQty(dto);
                // Assistant units are looked up for this bill number under the allot-return bill
                // type and keyed by PID; several rows with the same PID share one entry.
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, (int)BillType.ALLOT_BACK_VCHTYPE);
                dtoDetails.ForEach(item =>
                {
                    serPro.SetSerialColumns(serialList, item);
                    // This empty list is replaced by TryGetValue's out value; the default only
                    // remains when the lookup fails.
                    var assistantdata = new List<Assistant>();
                    if (assistant.TryGetValue(item.PID, out assistantdata))
                    {
                        item.CustomAssistantUnits = assistantdata;
                        // The row's Qty is expressed in the assistant units found for its PID.
                        // Rows with no entry keep the mapped values of both assistant fields.
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assistantdata);
                    }
                    PtypeStockDto stockdata;
                    // Rows with no entry in the stock result keep VirtualstockQty and AccountQty
                    // as the mapper set them.
                    if (stockData.TryGetValue(item.ID, out stockdata))
                    {
                        item.VirtualstockQty = stockdata.VirtualStockQTY;
                        item.AccountQty = stockdata.AccountQTY;
                    }

                });
            }

            return dto;
            #endregion

        }
        /// <summary>
        /// 按照表格行号返回当前库存 和虚拟库存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(AllotBackBillOutput dto)
        {
            // A null bill or an empty detail list yields an empty dictionary, so LoadBill's
            // TryGetValue lookups simply miss.
            if (dto == null) return new Dictionary<int, PtypeStockDto>();
            var dtodetails = dto.Details;
            if (dtodetails == null || dtodetails.Count <= 0) return new Dictionary<int, PtypeStockDto>();
            var plist = new List<PtypeStockDto>();
            dtodetails.ForEach(item =>
            {
                // One stock request is built per row. KID and CargoID come from the incoming-side
                // fields KInID and InCargoID, while BillType and SID are copied from the header
                // onto every request.
                var ptypecarpa = new PtypeStockDto();
                ptypecarpa.__rowIndex = item.ID;
                ptypecarpa.PID = item.PID;
                ptypecarpa.BillType = dto.BillType;
                ptypecarpa.SID = dto.SID;
                ptypecarpa.KID = item.KInID;
                ptypecarpa.ItemID = item.ItemID;
                ptypecarpa.ProduceDate = item.ProduceDate;
                ptypecarpa.ValidDate = item.ValidDate;
                ptypecarpa.CargoID = item.InCargoID;
                ptypecarpa.GoodsNumber = item.GoodsNumber;
                ptypecarpa.BaseUnitID = item.UID;
                ptypecarpa.MUID = item.MUID;
                ptypecarpa.GoodsCostPrice = item.GoodsCostPrice;
                plist.Add(ptypecarpa);
            });
            // Results are turned back into a dictionary keyed by __rowIndex, which holds the row
            // ID set above. For example, rows with IDs 1 and 2 give keys 1 and 2. ToDictionary
            // throws ArgumentException if two results share a key.
            return appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);

        }

        #endregion

        #region 保存

        /// <summary>
        /// 调拨退回单保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(AllotBackBillInput input)
        {
            // Invalid input is returned as its own result through AsResult, and the domain service
            // is never called.
            if (!input.IsValid) return input.AsResult();

            try
            {
                // ValueHandler is optional; when it is null the input goes on unchanged.
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }

                // PrepareData runs before mapping so that the rewritten Comment is copied into the
                // entity.
                PrepareData(input);

                var tableMapperConfig = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<AllotBackBillInput, AllotBackBillEntity>();
                    configExpression.CreateMap<AllotBackBillInputDetail, AllotBackBillDetail>();
                });

                var table = tableMapperConfig.CreateMapper().Map<AllotBackBillEntity>(input);

                // A null return from the domain counts as failure and falls through to the logged
                // "save failed" result below.
                var handleResult = AllotBackBillDomainService.Save(table);

                if (handleResult != null)
                    return new BillResultOutput(handleResult);

                this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException carries its own HandleResult, which is logged under
                // the bill code and passed back unchanged.
                this.Logger.Error(input.BillCode, ex);

                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an error ID. When that ID is non-empty it is appended to
                // the message so the user can quote it; otherwise only the fixed message is
                // returned.
                string errorId = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty));
            }
        }

        /// <summary>
        /// 调拨退回单过账
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Pass(AllotBackBillInput input)
        {
            // Pass follows the same steps as Save, but calls the domain Pass and uses posting
            // messages in the log and the result.
            if (!input.IsValid) return input.AsResult();

            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }

                PrepareData(input);

                var tableMapperConfig = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<AllotBackBillInput, AllotBackBillEntity>();
                    configExpression.CreateMap<AllotBackBillInputDetail, AllotBackBillDetail>();
                });

                var table = tableMapperConfig.CreateMapper().Map<AllotBackBillEntity>(input);

                // A null result from the domain Pass is treated as a failed posting, just as a
                // null from Save is treated as a failed save.
                var handleResult = AllotBackBillDomainService.Pass(table);

                if (handleResult != null)
                    return new BillResultOutput(handleResult);

                this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);

                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string errorId = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty));
            }
        }

        #endregion

        #region 辅助

        /// <summary>
        /// 处理数据
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(AllotBackBillInput input)
        {
            // Comment is overwritten with AutoCreateComment's result, so after this call it is
            // never null.
            input.Comment = AutoCreateComment(input.Comment, input.EFullName);
        }


        /// <summary>
        /// 生成摘要
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string efullname)
        {
            // There are three cases. An empty comment with AutoCreateResume on returns generated
            // text naming efullname. A non-empty comment is kept. An empty comment with the
            // setting off returns string.Empty, so a null becomes empty. For example, a null
            // comment with EFullName "A" and the setting on yields text containing 【A】.
            if (string.IsNullOrEmpty(comment) && Config.UserConfigSetting.AutoCreateResume)
            {
                return $"调拨退回单被经手人【{efullname}】修改";
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }


        #endregion
    }
}
