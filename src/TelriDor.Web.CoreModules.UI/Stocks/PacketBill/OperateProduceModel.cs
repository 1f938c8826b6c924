/*
 * Drives the page for creating and editing assembly templates. Initialize fills the view context
 * with layout flags and, when an existing template is opened, with the template read by GetModels.
 * The web methods serve product lookups, saving, previous/next navigation and loading details from
 * other bills. Save hands the input to the application service that the constructor binds to this
 * page's bill type, then writes an operation-log entry only when the service reports success.
 * GetModels reads one header and one detail list through two stored procedures and splits the
 * details into two grids by AssemblyType.
 */
using TelriDor.Web.Core.Billings;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI.Stocks.PacketBill;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application;
using System.Collections.Generic;
using System.Linq;
using System;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Billings.Validation;
using System.ComponentModel.DataAnnotations;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// ERP_默认站点_组装单：操作组装模板
    /// </summary>
    [NeedLogin]
    public class OperateProduceModel : BillBaseController<OperateProduceModelPageParam>, IBillPages
    {
        /// <summary>
        /// OperateProduceModel排序及查询
        /// </summary>
        public IOperateProduceModelAppService OperateProduceModelAppService { get; }

        public IPublicAppService PublicAppService { get; }
       

        public override void Initialize()
        {
            base.Initialize();
            // IsShow equal to 1 selects the MyDoubleGrid style and hides the extra section (isshow
            // false). Every other value, including 0, gets MyFlexBlock2 with isshow true.
            if(base.pageParams.IsShow == 1)
            {
                base.Context["style"] = "MyDoubleGrid";
                base.Context["isshow"] = false;
            }else
            {
                base.Context["style"] = "MyFlexBlock2";
                base.Context["isshow"] = true;
            }
            //获取组装模板
            if (base.pageParams.PacketModelID > 0)
            {
                // GetModels throws a MessageException when no header row is found, so opening a
                // page with an unknown PacketModelID fails during Initialize instead of showing an
                // empty bill.
                base.Context["Bill"] = GetModels(base.pageParams.PacketModelID,base.pageParams.SaveType);
            }
            else
            {
                base.Context["Bill"] = null;
            }

            //获取暂存开关  草稿状态
            
            base.Context["isToDraft"] = LimitSetting.LIMIT_PRODUCT_BILL;
        }

        /// <summary>
        /// The application service is bound to PRODUCE_MOUDLE_VCHTYPE here, before any web method
        /// can call Save or GetLastOrNextBillInfo on it.
        /// </summary>
        public OperateProduceModel():base()
        {
            OperateProduceModelAppService = Resolve<IOperateProduceModelAppService>();
            OperateProduceModelAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }
        /// <summary>
        /// 页面业务类型
        /// </summary>
        /// 
        public BillType BillTypes => BillType.PRODUCE_MOUDLE_VCHTYPE;

        #region 商品部分  
        /// <summary>
        /// 获取商品信息
        /// </summary>
        /// <param name="items">商品主键</param>
        /// <param name="kid">仓库主键</param>
        /// <returns></returns>
        [WebMethod]
        public List<OperateProduceModelPtype> GetPtypeInfo(List<OperateProduceModelPtype> items, int kid)
        {
            List<OperateProduceModelPtype> list = new List<OperateProduceModelPtype>();
            // Builds a comma-separated PID list for the IN clause. For example, items with PIDs 3
            // and 7 give "3,7," and the trailing comma is cut to "3,7". With no items the string
            // stays empty, and Substring(0, -1) then throws.
            string pids = "";
            foreach(OperateProduceModelPtype item in items)
            {
                pids = pids + item.PID.ToString() + ",";
            }
            pids = pids.Substring(0,pids.Length - 1);

            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Stock is summed only over Main_GoodsStocks rows for the given warehouse.
                // stockmqty converts that base quantity into the assist unit: 24 in stock at
                // UnitRate 12 gives 2, and a UnitRate of 0 gives 0 instead of a division error.
                // The inner join on Bas_PType_Unit_Assist returns one row per product and assist
                // unit, and drops products that have no assist-unit row.
                var sql =
                    @"select p.pid,p.usercode,p.fullname,BaseUnitId,u.FullName  AS BaseUnitName,ISNULL(SUM(s.Qty),0) as stockqty,CASE WHEN PUA.UnitRate <> 0 THEN ISNULL(SUM(s.Qty),0)/PUA.UnitRate ELSE 0 END AS stockmqty ,p.StockUnitId,su.FullName AS StockUnitName,PUA.UId,su1.FullName AS unitname,PUA.UnitRate FROM dbo.Bas_PType p
 INNER JOIN Bas_PType_Unit_Assist PUA ON PUA.PID=P.PID  
 LEFT JOIN dbo.Bas_PType_Unit u ON u.UId=p.BaseUnitId
 LEFT JOIN dbo.Bas_PType_Unit su ON su.UId=p.StockUnitId  
 LEFT JOIN dbo.Bas_PType_Unit su1 ON su1.UId=pua.UId
 left  JOIN (SELECT Qty,PID  from dbo.Main_GoodsStocks  

 
" ;                sql += $@"
                WHERE KID = {kid}";
                // kid and the PID list are placed directly into the SQL text. The query runs
                // without a parameter object, so both values must already be plain integers.
                sql +=$@") s   ON s.PID = p.PID WHERE p.PID IN ({pids})
 GROUP BY p.PID ,
          p.UserCode ,
          p.FullName ,
          p.BaseUnitId ,
          u.FullName,
          p.StockUnitId,
          PUA.UnitRate,
          su.FullName,
          pua.UId,
          su1.FullName,
          PUA.UnitRate";
                list = context.Query<OperateProduceModelPtype>(sql).ToList();
            }
            return list;
        }
        #endregion

        /// <summary>
        /// 保存组装单据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Save(OperateProduceModelInput data)
        {
            try
            {
                //验证通过，记录操作记录
                var resultProvider = OperateProduceModelAppService.Save(data);
                // Logging runs only after the service returns. RecordBillLog catches its own
                // exceptions, so a logging failure never changes the result sent back to the
                // client.
                RecordBillLog(data, resultProvider);
                return resultProvider;
            }
            catch (FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // Validation failures raised as ValidationException are flattened: the errors of
                // all failing objects are merged into one list and returned as a normal result,
                // not as a thrown error.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="PacketModelID"></param>
        /// <returns></returns>
        [WebMethod]
        public OperateProduceModelOutput GetModels(int PacketModelID,int SaveType)
        {
            OperateProduceModelOutput output = new OperateProduceModelOutput();
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                    var param = new { PacketModelID };

                    //获取组装模板索引表
                    var bill = context.Query<OperateProduceModelOutput>("[Web_Stat_OperateProduceModelIndexDraftQuery]", param, commandType: CommandType.StoredProcedure).FirstOrDefault();
                    // A missing header aborts the load before the detail procedure runs.
                    if (bill == null)
                    {
                        throw new MessageException("单据不存在");
                    }
                    else
                    {
                        output = bill;
                    }
                   
                //获取组装单据表体内容
                var detail = context.Query<OperateProduceModelDetailOutput>("[Web_Stat_OperateProduceModelDetailDraftQuery]", param, commandType: CommandType.StoredProcedure).ToList();
                
                // AssemblyType 0 rows go to details1 and AssemblyType 1 rows go to details2. The
                // validator treats these as the inbound (入库) and outbound (出库) grids. A row with
                // any other AssemblyType lands in neither list.
                output.details1 = detail.Where(k => k.AssemblyType.Equals(0)).ToList();
                output.details2= detail.Where(k => k.AssemblyType.Equals(1)).ToList();
            }
            // SaveType is not read from the database. The caller's value is copied onto the
            // output, so the client gets back the mode it asked for.
            output.SaveType = SaveType;
            return output;
        }

        /// <summary>
        /// 保存组装单据之后记录日志
        /// </summary>
        /// <param name="input"></param>
        /// <param name="result"></param>
        private void RecordBillLog(OperateProduceModelInput input, BillResultOutput result)
        {
            // The logger is resolved outside the try block, so that the catch block can use it.
            var logger = IocInstance.Resolve<ILogger>("");
            try
            {
                // Only a result whose message type is WithOk produces a log entry. A null Result
                // or any other message type skips logging without error.
                if (result.Result != null && result.Result.Type.Equals(MsgType.WithOk))
                {
                    using (var content = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        var operationhandler = IocInstance.Resolve<Logger.ILoggerAction>("BillOperationLogExecute");
                        if (operationhandler != null)
                        {
                            if (operationhandler.IsWrite("BillOperationLogExecute"))
                            {
                                var id = (long)result.Result.BillNumberid;
                                var types = Logger.BillOperationLog.BillOperationType.Add;
                                // Add versus Modify is decided by comparing the id that was sent
                                // in with the id that was saved. Editing template 42, which saves
                                // as 42, logs Modify. A new template has a null PacketModelID,
                                // treated as 0, which differs from the new id, so it logs Add.
                                if((input.PacketModelID ?? 0) == id)
                                {
                                    types = Logger.BillOperationLog.BillOperationType.Modify;
                                }
                                IDictionary<string, object> log = new HashObject();
                                log.Add("billnumberid", id);
                                log.Add("billtype", Models.BillType.PRODUCE_MOUDLE_VCHTYPE);//"BillType"
                                log.Add("billcode", input.ModelName);
                                log.Add("billdate", DateTime.Now);
                                log.Add("operationtype", types);//"OperationType", 
                                log.Add("operateeid", SessionManager.EID); //动作执行者
                                // The draft flag is always logged as true for template saves,
                                // whatever SaveType was.
                                log.Add("draft", true);//草稿单据SaveType == 1   
                                log.Add("ip", BillOperationLogHandler.GetIP());//操作者IP
                                Logger.LogWrite.BillOperation(log);
                            }
                        }
                    }//end using     
                }//end if
            }
            catch (Exception e)
            {
                // Every exception in logging, including a failed cast or a resolve problem, ends
                // here and is only written to the error log.
                logger.Error("[TelriDor]BillOperationLogHandler.RecordBillLog", e);
            }
        }

        /// <summary>
        /// 获取新建单据数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            return null;
        }

        /// <summary>
        /// 上一单、下一单查询功能入口
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param , ProduceModelListPageParam pageparam)
        {
            // With no billNumberID the lookup starts from -1, and with no falg the direction flag
            // defaults to 1.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);

            // A null page parameter is replaced by a fresh ProduceModelListPageParam, whose
            // drafttype is -1 and orderby is empty, so the service always receives a filter
            // object.
            return OperateProduceModelAppService.GetLastOrNextBillInfo(billNumberID, falg, pageparam == null? new ProduceModelListPageParam() : pageparam);
        }

        /// <summary>
        /// 引用其他单据有关方法
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            // Passes the request straight to the shared public service resolved in the
            // constructor.
            return PublicAppService.LoadOtherBillDetails(dto);
        }
    }
}
