/*
 * Loads and creates self-made receive bills. LoadAllModifyBill maps the standard LoadBill output,
 * then runs up to three SQL checks on the shared database context in a fixed order, setting
 * IsModifyTrashinStock and returning at the first one that finds rows. QCGenReceiveBill builds a
 * receive bill from QC bill data and writes a generated comment. GenSelfMadeReceiveBill builds one
 * from a task bill and gets a new bill code through PublicAppService.
 */
using System;
using System.Linq;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using System.Linq.Expressions;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CoreModules.Application;
using Galbenia.Dependency;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Castle.Core.Logging;
using TelriDor.Web.CoreModules;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.BasicConfigModules;
using TelriDor.DbConnection;
using Dapper;
using TelriDor.Web.Models.Report;
using AutoMapper;
using TelriDor.Web.Languages;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    public partial class SelfMadeReceiveAppService : BillBaseAppProvider, ISelfMadeReceiveAppService
    {
        public SelfMadeReceiveBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberid, BillType billType)
        {
                // If the mapped result is null, no query runs and null is returned as is.
                SelfMadeReceiveBillIndex_AllModifyLoadBillDto result = _mapper.Map<SelfMadeReceiveBillIndex_AllModifyLoadBillDto>(LoadBill(new LoadBillInputDto() { BillNumberID = billnumberid, BillType = billType }));
                if (result != null)
                {
                    using (var dbContext = dbFactory.Create())
                    {
                        try
                        {
                            // The receive line IDs are sent as one comma-joined string and split
                            // on the server by dbo.f_split, so the whole set of lines goes in a
                            // single parameter.
                            var SelfMadeReceiveProducts = result.products.Select(a => a.ID);
                            // First check: any share-fee row that points at this receive bill's
                            // number, type and lines sets the flag, and the later queries are
                            // skipped.
                            string sqlStr = "select top 1 1 from Bill_SelfMadeShareFeeBill where ReceiveBillNumberID=@ReceiveBillNumberID and ReceiveBillType=@ReceiveBillType  and ReceiveBillID in (select a from dbo.f_split(@ReceiveBillIDs,','));";
                            var r = dbContext.Query(sqlStr, new { ReceiveBillNumberID = billnumberid, ReceiveBillType = billType, ReceiveBillIDs = string.Join(",", SelfMadeReceiveProducts) });
                            if (r != null && r.Any())
                            {
                                result.IsModifyTrashinStock = true;
                                return result;
                            }
                            // Second check: finds the distinct task bills behind these receive
                            // lines, with the ismain value of each task bill's order index row.
                            sqlStr = @"select Distinct a.billnumberid,a.billtype,b.ismain  from Bill_SelfMadeTaskBill_Product a
                                inner join Bill_SelfMadeOrderIndex b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType
                                inner join Bill_SelfMadeReceiveBill_Product c on c.TaskBillNumberID=a.BillNumberID and c.TaskBillType=a.BillType and c.TaskBillID=a.ID
                                where c.BillNumberId=@ReceiveBillNumberID and c.BillType=@ReceiveBillType and c.ID in (select a from dbo.f_split(@ReceiveBillIDs,','));";
                            var r1 = dbContext.Query(sqlStr, new { ReceiveBillNumberID = billnumberid, ReceiveBillType = billType, ReceiveBillIDs = string.Join(",", SelfMadeReceiveProducts) });
                            if (r1 != null && r1.Any())
                            {
                                // A single task bill whose order has ismain false is enough to set
                                // the flag.
                                if (r1.Any(a => a.ismain == false))
                                {
                                    result.IsModifyTrashinStock = true;
                                    return result;
                                }
                                // Third check, reached only when the second query found rows and
                                // all of them were main: looks for task bill products whose source
                                // number and type are among this bill's task bills. Numbers and
                                // types are matched as two separate lists, so task bills (10, A)
                                // and (20, B) would also match a source pair (10, B).
                                sqlStr = @"select FromBillNumberId,FromBillType from Bill_SelfMadeTaskBill_Product
                                    where Frombillnumberid in (select a from dbo.f_split(@TaskBillNumberIDs,',')) and FromBilltype in (select a from dbo.f_split(@TaskBillTypes,','))
                                    Group by FromBillNumberId,FromBillType Having COUNT(1)>0;";
                                var r2 = dbContext.Query(sqlStr, new { TaskBillNumberIDs = string.Join(",", result.products.Select(a => a.TaskBillNumberID)), TaskBillTypes = string.Join(",", result.products.Select(a => a.TaskBillType)) });
                                if (r2 != null && r2.Any())
                                {
                                    result.IsModifyTrashinStock = true;
                                    return result;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }
                }
                return result;
        }
        public SelfMadeReceiveBillIndex_LoadBillDto QCGenReceiveBill(string billnumberID, string ProductDetailID)
        {
            var result = LoadQCBill(billnumberID, ProductDetailID, 0);
            result.ImportType = -888;
            InitLoadBillDto(result, true);
            // The comment is filled from the language template with the QC bill type name, the
            // first product's source code and name, this bill's type name and the maker. First()
            // throws if the loaded bill has no products.
            result.Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment, BillTypeOfTable.GetBillName(BillType.SELFMADE_QCBILL_VCHTYPE), result.products.First().FromBillCode, result.products.First().FullName, BillTypeOfTable.GetBillName(result.BillType), result.MakerName);
            return result;
        }
        public SelfMadeReceiveBillIndex_LoadBillDto GenSelfMadeReceiveBill(long billnumberID)
        {
            // The freshly created bill supplies the initial values passed to LoadSelfMadeTaskBill
            // and the date used for the bill code.
            var InitBill = PublicAppService.NewBill(BillType.SELFMADE_RECEIVEBILL_VCHTYPE);
            var result = LoadSelfMadeTaskBill(billnumberID, InitBill);
            // The code request copies the loaded bill but is forced to the receive bill type and
            // the new bill's date before GetBillCode is called.
            var commonDto = result.MapTo<BillCodeDto>();
            commonDto.BillType = BillType.SELFMADE_RECEIVEBILL_VCHTYPE;
            commonDto.BillDate = InitBill.BillDate;
            result.BillCode = PublicAppService.GetBillCode(commonDto);
            return result;
        }
    }
}
