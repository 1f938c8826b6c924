/*
 * Backs the purchase QC detail report page and two web methods that turn selected QC results into
 * purchase bills or reject bills. Initialize fixes the bill type to the QC bill type, publishes
 * settings and permissions to the page through Context, and builds both grid data providers around
 * the same pageParams object. AutoGenBuyBill and AutoGenRejectBill follow one pattern: take a
 * process-wide lock within five seconds, bind an application service to the target bill type, run
 * its batch save, turn any exception into a single Fail entry, and optionally store a generation
 * record before releasing the lock.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Web;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.BaseModules;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Application.Buy;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill;
using System.Dynamic;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.Dtos;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.ReportModules.Buy.BuyQCBill
{
    [NeedLogin]
    public class BuyQcBillDetail : ReportBaseController<BuyQcbillDetailPageParam>,IGridConfigColumns
    {
        /// <summary>
        /// Resolved once per controller instance in the constructor and used only by the two
        /// generation methods to store the generation record.
        /// </summary>
        public IPublicAppService PublicAppService;
        public BuyQcBillDetail()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            // BillType is set after base.Initialize, so the QC bill type replaces whatever value
            // pageParams held before.
            pageParams.BillType = BillType.BUY_QCBILL_VCHTYPE.ToInt();
            Context["billtype"] = pageParams.BillType;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["isPrint"] = LimitSetting.LIMIT_BUY_QC_DETAIL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_BUY_QC_DETAIL_EXPORT;
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["HasDiscount"] = ((UserConfigSetting.Gridtype == 2) || (UserConfigSetting.Gridtype == 4)); //商品表格的类型 1为非进销存 2为带折扣 3为多单位非进销存 4为多单位带折扣
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            //绑定查询控件数据;
            Context["BuyQcDataSource"] = new BuyQCBillDetailQueryDataProvider(pageParams);
            Context["BuyQcDataDetailSource"] = new BuyQCFailBillDetailQueryDataProvider(pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageID = "LIMIT_BUY_QC_DETAIL_SEARCH", PageTitle = "采购质检明细表" };
        }


        /// <summary>
        /// Static, so one lock covers every controller instance and both generation methods: within
        /// this process a purchase-bill run and a reject-bill run never save at the same time.
        /// </summary>
        static readonly object lockobj = new object();
        /// <summary>
        /// 生成采购入库单
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenBuyBill(GenBuyBillInputDto input)
        {
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();
            // If the lock is not obtained within five seconds, the call returns a one-item list
            // marked Fail with a retry message. This return sits before the try, so the finally
            // below never calls Exit for a lock this thread does not hold.
            if (!System.Threading.Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                result.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "获取锁失败，请重新选择后重试"
                });

                return result;
            }

            try
            {
                var app = IocInstance.Resolve<IBuyBillAppService>();
                // Bind selects the purchase bill type before BatchBuyBillGenerateSave runs, and
                // the save is tagged as a generate operation.
                app.Bind(BillType.BUY_VCHTYPE);
                return app.BatchBuyBillGenerateSave(input,TelriDor.Web.Logger.BillOperationLog.BillOperationType.生成);

            }
            catch (Exception ex)
            {
                // Only the message is logged; the caller receives a one-item Fail list carrying
                // the same message instead of an exception.
                Log.Error(ex.Message);
                result.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = ex.Message
                });

                return result;
            }
            finally { 
                
                // This runs even after an exception; if saving the record throws, that error
                // replaces the earlier result, and Exit still runs after it.
                try
                {
                    // The record is stored whether generation succeeded or failed, but only once
                    // the lock was taken and only when the input asks for it.
                    if (input.Record)
                    {
                        HashObject hashObject = input.ToHashObject();
                        PublicAppService.SetGenPQBillRecord(hashObject);
                    }
                }
                finally
                {
                    // The nested finally releases the lock even when storing the record throws.
                    System.Threading.Monitor.Exit(lockobj);
                }
            }
          
        }

        /// <summary>
        /// 生成采购拒收单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GenBillOutputPro> AutoGenRejectBill(GenBuyQCRejectBillInput input)
           {
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();
            if (!System.Threading.Monitor.TryEnter(lockobj, TimeSpan.FromSeconds(5)))
            {
                result.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "获取锁失败，请重新选择后重试"
                });

                return result;
            }

            try
            {
                var app = IocInstance.Resolve<IBuyQCRejectBillAppService>();
                // Same sequence as AutoGenBuyBill, but bound to the reject bill type and with no
                // operation-type argument; the service's list is returned as it comes back.
                app.Bind(BillType.BUY_REJECTBILL_VCHTYPE);
                result = app.BatchBuyQCRejectBillGenerateSave(input);                

                return result;

            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                result.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = ex.Message
                });

                return result;
            }
            finally
            {
                try
                {
                    // Record storage and lock release mirror AutoGenBuyBill, including release
                    // when the record call throws.
                    if (input.Record)
                    {
                        HashObject hashObject = input.ToHashObject();
                        PublicAppService.SetGenPQBillRecord(hashObject);
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(lockobj);
                }
            }
        }
    }
}
