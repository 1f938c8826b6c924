/*
 * Serves the page that turns purchase QC results into bills. Initialize puts the permission flags,
 * the default month-to-date range, a grid option, the data provider and the print title into
 * Context. Two web methods create purchase bills or purchase reject bills in a batch through
 * application services, and GetLoadUrl hands its work to SelectorUtilsService. Both generators
 * share one static lock, so only one batch runs at a time in the process. A failed call, including
 * a lock timeout, comes back as a single Fail entry carrying a message. When input.Record is set,
 * the input is saved through PublicAppService before the lock is released.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;

#endregion

namespace TelriDor.Web.ReportModules.Buy.BuyTransfer
{
    public class BuyTransfer : 
        ReportBaseController<BuyTransferPageParams>
    {

        /// <summary>
        /// Resolved in the constructor and used only to record generation inputs when Record is
        /// set.
        /// </summary>
        public IPublicAppService PublicAppService;

        public ICreateMapper mapper { get; set; }

        /// <summary>
        /// Static, so every controller instance shares it. It serializes both AutoGenBuyBill and
        /// AutoGenRejectBill together, not each one separately.
        /// </summary>
        private static readonly object lockobj = new object();

        public BuyTransfer()
        {
            PublicAppService = Resolve<IPublicAppService>();
            mapper = Resolve<ICreateMapper>();
        }

        public override void Initialize()
        {
            //设置权限
            base.Initialize();
            //设置权限：查询权限、打印权限、导出权限
            Context["SearchButton"] = LimitSetting.LIMIT_BUY_QC_TRANSFER_SEARCH;
            Context["PrintButton"] = LimitSetting.LIMIT_BUY_QC_TRANSFER_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_BUY_QC_TRANSFER_EXPORT;
            //设置日期查询条件
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] =UserConfigSetting.NowDate;

            // Discount columns are enabled only for grid types 2 and 4.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 ||
                                     UserConfigSetting.Gridtype == 4;
            // The provider is built from pageParams as they stand when Initialize runs.
            Context["datasource"] = new BuyTransferDataProvider(pageParams);

            Context["PrintName"] = GetPrintTitle();

            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
        }

        private string GetPrintTitle()
        {
            return "采购质检结果转单";
        }



        /// <summary>
        /// 页面请求操作指定信息
        /// </summary>
        /// <returns></returns>
        public override ReportPageInfo GetPageInfo()
        {
            // PageID uses the same key as the search permission set in Initialize.
            return new ReportPageInfo
            {
                PageID = "LIMIT_BUY_QC_TRANSFER_SEARCH",
                PageTitle = "采购质检结果转单",
            };

        }

        /// <summary>
        /// 生成采购申请单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenBuyBill(GenBuyBillInputDto input)
        {
            var outputs = new List<GenBillOutputPro>();
            //为了测试，强行锁死, 防止网络重复提交
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                // If the lock is not taken within 5 seconds, the method returns before the try
                // block. Nothing is generated or recorded, and Monitor.Exit is never called for a
                // lock this call does not hold.
                outputs.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "获取锁失败，请重新选择后重试"
                });
                return outputs;
            }
            try
            {
                var service = IocInstance.Resolve<IBuyBillAppService>();
                // The service must be bound to BUY_VCHTYPE before the batch save, which runs as a
                // report insert.
                service.Bind(BillType.BUY_VCHTYPE);
                var retoutputs =  service.BatchBuyBillGenerateSave(input, BillOperationType.ReportInsert); 
                // On success the service's own list is returned, and the local outputs list is not
                // used.
                return retoutputs;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged and returned to the client.
                Log.Error(ex.Message);
                outputs.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = ex.Message
                });
                return outputs;
            }
            finally
            {
                // The inner try/finally releases the lock even if recording throws. In that case
                // the recording exception replaces the method's result.
                try
                {
                    if (input.Record)
                    {
                        var inputhash = input.ToHashObject();
                        PublicAppService.SetGenPQBillRecord(inputhash);
                    }
                }
                finally
                {
                    Monitor.Exit(lockobj);
                }
            }
        }



        /// <summary>
        ///生成采购退换货单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenRejectBill(GenBuyQCRejectBillInput input)
        {
            List<GenBillOutputPro> outputs = new List<GenBillOutputPro>();
            //为了测试，强行锁死, 防止网络重复提交
            if (!Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                outputs.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "获取锁失败，请重新选择后重试"
                });
                return outputs;
            }
            try
            {
                var appService = IocInstance.Resolve<IBuyQCRejectBillAppService>();
                // Reject bills are bound to BUYBACK_VCHTYPE. Unlike AutoGenBuyBill, the save takes
                // no operation type.
                appService.Bind(BillType.BUYBACK_VCHTYPE);
                // The service's list replaces outputs, so a later catch would add to a fresh list.
                outputs = appService.BatchBuyQCRejectBillGenerateSave(input);
                return outputs;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                outputs.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = ex.Message
                });
                return outputs;
            }
            finally
            {
                try
                {
                    if (input.Record)
                    {
                        var inputhash = input.ToHashObject();
                        PublicAppService.SetGenPQBillRecord(inputhash);
                    }
                }
                finally
                {
                    Monitor.Exit(lockobj);
                }
            }
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Returns whatever load URL SelectorUtilsService gives for the bill type number.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
