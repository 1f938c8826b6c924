/*
 * Backs the assembly and disassembly template list page (page ID LIMIT_PRODUCEMODEL). Initialize
 * gives the page a ProduceModelListDataProvider built from the page parameters, together with
 * permission flags read from LimitSetting. BatchDeleteModel is a web method that removes the
 * selected templates. The LIMIT_PACKETMODEL_ALLOWADDMODIFYDELETE setting that reaches the page as
 * isModifyOrDelete is checked again on the server before any delete runs, so the page and the
 * server obey one setting.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config; 
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System; 
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.Stocks.ProduceModel
{ 
    public class ProduceModelList : ReportBaseController<ProduceModelListPageParam>
    {
        
        /// <summary>
        /// Resolved from the IoC container under the empty key when the controller is created; only
        /// the delete handler writes to it.
        /// </summary>
        public ILogger Logger {get;set;} = IocInstance.Resolve<ILogger>("");
        public override void Initialize()
        {
            base.Initialize();  
            Context["DataSource"] = new ProduceModelListDataProvider(pageParams);
            Context["Import"] = LimitSetting.LIMIT_PACKETMODEL_IMPORT;
            Context["isModifyOrDelete"] = LimitSetting.LIMIT_PACKETMODEL_ALLOWADDMODIFYDELETE;
            Context["isPrint"] = LimitSetting.LIMIT_PACKETMODEL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_PACKETMODEL_EXPORT;
            // Creating a bill from a template is gated by LIMIT_PRODUCT_BILL, not by one of the
            // template permissions.
            Context["isToDraft"] = LimitSetting.LIMIT_PRODUCT_BILL;
        } 
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_PRODUCEMODEL",
                PageTitle = "组装拆卸模板查询"
            };
        }
        /// <summary>
        /// 批量删除模板
        /// </summary>
        /// <param name="PacketModelIDList"></param>
        /// <returns></returns>
        [WebMethod]
        public TelriDor.Web.ReportModules.Common.Dtos.BillOutput BatchDeleteModel(List<long> PacketModelIDList)
        {
            TelriDor.Web.ReportModules.Common.Dtos.BillOutput output = new TelriDor.Web.ReportModules.Common.Dtos.BillOutput();
            // Rejects the call before the database is touched when the template add/modify/delete
            // permission is off.
            if (!LimitSetting.LIMIT_PACKETMODEL_ALLOWADDMODIFYDELETE)
            {
                output.Result = false;
                output.Message = "没有模板删除权限！";
                return output;
            }
            // The IDs travel as one comma-joined string, so [12, 15] becomes "12,15", which
            // dbo.f_split splits again inside the SQL; an empty list gives an empty string.
            string packetModelIDs = string.Join(",", PacketModelIDList);
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    // Index rows and detail rows for the same IDs are deleted in one batch sent as
                    // a single command.
                    string searchSql = @"DELETE FROM PacketModel_Index WHERE PacketModelID IN (select * from dbo.f_split(@PacketModelIDs,','))
                                   DELETE FROM PacketModel_Detail WHERE PacketModelID IN (select * from dbo.f_split(@PacketModelIDs,','))";
                    var parameter = new SqlDbParameters();
                    parameter.Add("@PacketModelIDs", packetModelIDs);
                    // Result and Message are set only when Execute reports more than zero rows;
                    // otherwise output is returned with the values it had when it was constructed.
                    if (context.Execute(searchSql, parameter) > 0)
                    {
                        output.Result = true;
                        output.Message = "模板批量删除成功！";
                    }
                }
                catch (Exception ex)
                {
                    // A database error is logged by its message only and turned into a failure
                    // result; it is not thrown to the caller.
                    output.Result = false;
                    output.Message = "模板删除操作失败!";
                    Logger.Error(ex.Message);
                }
                return output;
            }
        }
    }
}
