/*
 * FxPrintDataServices exposes two web methods that forward to whichever IPrinterWebHandler the
 * container resolves. PrinterWebHandlerProvider is one such handler. Its GetPrintInfo returns an
 * empty PrintInfo, and its Printing records print and export counts into Bill_PrintRecord. A
 * comma-separated billnumberid goes down a per-bill batch path inside one transaction, and a
 * single id goes down a single-insert path. For non-admin users, when PrintRunnerServices reports
 * a positive added print count, a negative row is also written to Bill_AddPrintCountRecord in the
 * same statement. The provider also stores and loads per-employee key/value settings in
 * Sys_UserSettings and builds a GraspCloundPrintConfig from master settings, user settings and the
 * session user.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.GraspCloundPrint;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JalviTec.ORM;
using TelriDor.Web.Config;
using QRCoder;
using TelriDor.Web.CommonModules.Print;
using TelriDor.Web.FrameWorks;
namespace TelriDor.Web.GalbeniaProvider
{
    public class FxPrintDataServices : WebService
    {
        IPrinterWebHandler handler;
        /// <summary>
        /// The handler is resolved once per service instance, and both web methods share it.
        /// </summary>
        public FxPrintDataServices()
        {
            handler = IocInstance.Resolve<IPrinterWebHandler>("");
        }
        /// <summary>
        /// 获取指定模板对应的标签纸和元素打印信息
        /// </summary>
        /// <param name="reportName"></param>
        /// <returns></returns>
        [WebMethod]
        public PrintInfo GetPrintInfo(string reportName)
        {
            return handler.GetPrintInfo(reportName); 
        }

        /// <summary>
        /// 打印调用
        /// </summary>
        /// <param name="info"></param>
        [WebMethod]
        public void Printing(PrintInfo info)
        {
            handler.Printing(info);
        }
    }
    public class PrinterWebHandlerProvider:IPrinterWebHandler
    {
        /// <summary>
        /// Only logs the call and returns a new, empty PrintInfo whatever reportName is given.
        /// </summary>
        public PrintInfo GetPrintInfo(string reportName)
        {
            IocInstance.Log.Debug("GetPrintInfo测试---GetPrintInfo:" + DateTime.Now);
            return new PrintInfo();
        }

        public void Printing(PrintInfo info)
        {
            IocInstance.Log.Debug("Printing测试----Printing:" + DateTime.Now);
            InsertPrintRecord(info);
        }
        /// <summary>
        /// Returns the client address of the current HTTP request, or an empty string when the
        /// context has no Request.
        /// </summary>
        private string GetIP()
        {
            var request = System.Web.HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }
            return request.UserHostAddress;
        }
        /// <summary>
        /// Bill details are read from ClientParams, and a null value is treated as an empty set.
        /// Errors are logged and swallowed so a failed record never breaks the print call. For
        /// example, PrintTimes 2 and ExportTimes 1 give a count of 3, or 2 when ExcelPrintCount is
        /// 0. A total of 0 or less records nothing.
        /// </summary>
        public void InsertPrintRecord(PrintInfo pars)
        {
            try
            {
                //应该使用扩展字段里面的参数，标准的已经取不到
                IHashObject clientParams = pars.ClientParams??new HashObject();
                var billnumberids = clientParams.GetValue<string>("billnumberid", "");
                if (UserConfigSetting.ExcelPrintCount == 0)
                {//关闭导出流水
                    pars.ExportTimes = 0;
                }
                var recordCount = pars.PrintTimes + pars.ExportTimes;
                if (recordCount <= 0) {
                    return;
                }
                // Any comma in billnumberid selects the batch path, for example "12,13". A single
                // id such as "12" uses the one-row insert.
                if (billnumberids.IndexOf(',') > -1)
                {
                    BacthInsertPrintRecord(clientParams, recordCount);
                }
                else
                {
                    AnyInsertPrintRecord(clientParams, recordCount);
                }
            }
            catch (System.Exception ex)
            {
                IocInstance.Log.Error("PrinterWebHandlerProvider.Printing执行Bill_PrintRecord插入时异常,", ex);
            }
        }
        /// <summary>
        /// 插入单条打印记录
        /// </summary>
        public void AnyInsertPrintRecord(IHashObject clientParams, int recordCount)
        {
            try
            {
                var billType = clientParams.GetValue<int>("billtype", -1);
                long billnumberid = clientParams.GetValue<int>("billnumberid", -1);
                var billstate = clientParams.GetValue<int>("billstate", 0);
                var billCode = clientParams.GetValue<string>("billcode", "");
                var printtype = clientParams.GetValue<int>("printtype", 0);
                PrintRunnerServices services = new PrintRunnerServices();
                int addPrintCount = 0;
                // addPrintCount stays 0 for administrators or a non-positive bill type, so no
                // deduction row is written for them.
                if (!SessionManager.IsAdmin && billType>0)//临时添加
                {
                    if (printtype > 0)
                    {
                        var licencePrintNum = UserConfigSetting.PrintLicenceNum;
                    }
                    else
                    {
                        var maxAllowPrintCount = UserConfigSetting.BillFullPrintCount(billType);
                    }
                    addPrintCount = services.GetAddPrintCountRecord(billnumberid, billType, printtype);
                }
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    // Both INSERTs run as one command and share the parameters. The deduction row
                    // stores the negated count, for example recordCount 3 gives AddPrintCount -3.
                    string sql = "INSERT INTO Bill_PrintRecord (BillType,BillNumberId,eid,PrintTime,Ip,PrintCount,billstate,BillCode,PrintType) VALUES(@BillType,@BillNumberId,@eid,@PrintTime,@Ip,@PrintCount,@billstate,@BillCode,@PrintType)";
                    if (!SessionManager.IsAdmin && addPrintCount>0)//临时添加
                    {//自动扣一次打印费用
                        sql += "  INSERT INTO Bill_AddPrintCountRecord(BillType,BillNumberId,eid,AddPrintCount,PrintType) VALUES(@BillType,@BillNumberId,@eid,-@PrintCount,@PrintType)";
                    }
                    dbParameters.Add("@BillType", billType);
                    dbParameters.Add("@BillNumberId", billnumberid);
                    dbParameters.Add("@eid", SessionManager.EID);
                    dbParameters.Add("@PrintTime", DateTime.Now);
                    dbParameters.Add("@PrintCount", recordCount);
                    dbParameters.Add("@Ip", GetIP());
                    dbParameters.Add("@billstate", billstate);
                    dbParameters.Add("@BillCode", billCode);
                    dbParameters.Add("@PrintType", printtype);
                    db.Execute(sql, dbParameters);
                }
            }
            catch (System.Exception ex)
            {
                IocInstance.Log.Error("PrinterWebHandlerProvider.Printing执行Bill_PrintRecord插入时异常,", ex);
            }
        }
        /// <summary>
        /// 批量插入打印记录
        /// </summary>
        public void BacthInsertPrintRecord(IHashObject clientParams,int recordCount)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                db.BeginTransaction();
                try
                {
                    var billnumberids = clientParams.GetValue<string>("billnumberid", "");
                    var billCodes = clientParams.GetValue<string>("billcode", "");
                    // billtype, billstate and printtype are single values shared by every bill in
                    // the batch, and each row gets the same recordCount.
                    var billTypes = clientParams.GetValue<int>("billtype", -1);
                    var billstate = clientParams.GetValue<int>("billstate", 0);
                    var printtype = clientParams.GetValue<int>("printtype", 0);
                    
                    if (!string.IsNullOrEmpty(billnumberids) && !string.IsNullOrEmpty(billCodes))
                    {
                        var ids = billnumberids.Split(',');
                        var codes = billCodes.Split(',');
                        for (int i = 0; i < ids.Count(); i++)
                        {
                            long id = Convert.ToInt32(ids[i]);
                            string code = codes[i];
                            PrintRunnerServices services = new PrintRunnerServices();
                            //临时添加
                            int addPrintCount = 0;
                            if (!SessionManager.IsAdmin && billTypes>0)//临时添加
                            {
                                var maxAllowPrintCount = UserConfigSetting.BillFullPrintCount(billTypes);
                                // Unlike the single path, the added-count lookup here is called
                                // without printtype.
                                addPrintCount = services.GetAddPrintCountRecord(id, billTypes);
                            }
                            SqlDbParameters dbParameters = new SqlDbParameters();
                            string sql = "INSERT INTO Bill_PrintRecord (BillType,BillNumberId,eid,PrintTime,Ip,PrintCount,billstate,BillCode,PrintType) VALUES(@BillType,@BillNumberId,@eid,@PrintTime,@Ip,@PrintCount,@billstate,@BillCode,@PrintType)";
                            if (!SessionManager.IsAdmin && addPrintCount>0)//临时添加
                            {//自动扣一次打印费用
                                sql += "  INSERT INTO Bill_AddPrintCountRecord(BillType,BillNumberId,eid,AddPrintCount,PrintType) VALUES(@BillType,@BillNumberId,@eid,-@PrintCount,@PrintType)";
                            }
                            dbParameters.Add("@BillType", billTypes);
                            dbParameters.Add("@BillNumberId", id);
                            dbParameters.Add("@eid", SessionManager.EID);
                            dbParameters.Add("@PrintTime", DateTime.Now);
                            dbParameters.Add("@PrintCount", recordCount);
                            dbParameters.Add("@Ip", GetIP());
                            dbParameters.Add("@billstate", billstate);
                            dbParameters.Add("@BillCode", code);
                            dbParameters.Add("@PrintType", printtype);

                            // Passing db.Transaction enlists each row in the transaction opened
                            // above, so the Commit after the loop makes them all visible together.
                            db.Execute(sql, dbParameters, db.Transaction);
                        }
                        db.Commit();
                    }
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    IocInstance.Log.Error("PrinterWebHandlerProvider.Printing执行Bill_PrintRecord插入时异常,", ex);
                }
            }
        }
        /// <summary>
        /// 获取国云的配置
        /// </summary>
        /// <returns></returns>
        public GraspCloundPrintConfig GraspCloundConfig()
        {
            GraspCloundPrintConfig config = new GraspCloundPrintConfig()
            {
                PrintServer = MasterConfigSettings.PrintServer,
                PrintCompanyID = UserConfigSetting.PrintCompanyID,
                PrintCompanyName = UserConfigSetting.PrintCompanyName,
                Operator = SessionManager.UserName.ToString(),
                AppPublicKey = MasterConfigSettings.PrintAppPublicKey,
                AppSecretKey = MasterConfigSettings.PrintAppSecretKey
            };
            return config;
        }

        /// <summary>
        /// 存储打印配置
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public ResultMessageData PrintConfig(IHashObject items)
        {
            ResultMessageData result = new ResultMessageData();
            try
            {
                if (items == null || items.Count <= 0)
                {
                    return result;
                }
                int eid = SessionManager.EID;
                IList<string> valueList = new List<string>();
                var dynamicparams = new SqlDbParameters();
                dynamicparams.Add("@eid", eid);
                foreach (var item in items)
                {
                    // The suffix is taken from valueList.Count before the add, which keeps every
                    // parameter name unique: 0, 1, 2 and so on.
                    string key = string.Format("@p{0}_Key", valueList.Count);
                    string value = string.Format("@p{0}_Value", valueList.Count);
                    dynamicparams.Add(key, item.Key);
                    dynamicparams.Add(value, item.Value);
                    valueList.Add(string.Format("({0},@eid,{1})", key, value));
                }
                var sql = new StringBuilder();
                // 使用 MERGE 语句来实现插入或更新
                sql.AppendLine("MERGE  dbo.Sys_UserSettings AS Target");
                sql.AppendLine(string.Format("USING (VALUES{0}",string.Join(",", valueList)));
                sql.AppendLine(")AS Source (ConfigName, eid, value)");
                // Rows are matched on employee and ConfigName, so an existing setting has its
                // value updated and a new name is inserted.
                sql.AppendLine("ON Target.eid = Source.eid AND target.ConfigName = Source.ConfigName");
                sql.AppendLine("WHEN MATCHED THEN");
                sql.AppendLine("UPDATE SET Target.value = Source.value");
                sql.AppendLine("WHEN NOT MATCHED THEN");
                sql.AppendLine("INSERT(ConfigName, eid, value) VALUES(Source.ConfigName, Source.eid, Source.value);");
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    db.Execute(sql.ToString(), dynamicparams);
                }
                result.Success();
                return result;
            }
            catch (Exception ex)
            {
                result.Error(ex);
                return result;
            }
        }

        /// <summary>
        /// 加载打印配置
        /// </summary>
        /// <returns></returns>
        public IHashObject LoadPrintConfig()
        {
            int eid = SessionManager.EID;
            if (eid <= 0)
            {
                return new HashObject();
            }
            string sql = @"SELECT configname,value FROM Sys_UserSettings where eid=@eid";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@eid", eid);
                var settings = new HashObject();
                db.Select(sql, param).ToList().ForEach(action =>
                {
                    var key = action.GetValue<string>("configname", "");
                    if (!string.IsNullOrWhiteSpace(key))
                    {
                        settings[key] =  action["value"];
                    }
                });
                return settings;
            }
        }
    }
}
