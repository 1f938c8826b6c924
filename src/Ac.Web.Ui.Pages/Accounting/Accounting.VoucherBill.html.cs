/*
 * Serves the voucher editing page. Initialize builds the voucher model for add, modify or copy
 * mode, then puts that model, the lookup lists, the permission flags and the financial settings
 * into Context for the page template. The WebMethod endpoints answer client calls for voucher
 * numbers, status changes, navigation by number, templates, deletion, attachment counts and
 * source-bill links. GetVoucherInfo is the shared loader for Initialize and LoadBill: it resolves
 * employee names, fetches the detail lines through IVoucherService and builds each line's Content
 * string. UsingTemplate repeats the same per-line derivation for template lines, and permission
 * checks run in the endpoints before any service call.
 */
using S3.Sdk.ForAc.Models;
using Galbenia;
using Ac.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.Model.Bill;
using Ac.Model.Enum;
using Ac.Model.Enum.Bill;
using Ac.Model.QueryParams;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.System;
using Ac.Web.Core.Page;
using Models;
using Ac.Core.Cache;
using Ac.IBusiness.Accounting;
using Ac.Business.Core.Bill;
using Ac.IBusiness.Cashier.Business;
using Ac.Web.Core.Selecter;
using Ac.Model.Accounting;
using Ac.Business.Core.Sys;
using S3.Sdk.ForAc.Response;
using Ac.IBusiness.S3Service;
using Ac.Business.Core.Bill.Voucher;


namespace Ac.Web.Ui.Pages.Accounting
{
    /// <summary>
    /// 会计凭证填制
    /// </summary>
    [NeedLogin]
    public class AccountingVoucherBill : EditPageController
    {
        
       #region 页面初始化
        /// <summary>
        /// pageParams is read only after base.Initialize has run, and the voucher model par is
        /// filled differently for each OperationType.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            var par = new VoucheEditDto();
            // A missing pageParams is replaced by a default InfoEditParams, so the mode checks
            // below always have an object to read. The OperationType of that default then decides
            // which branch, if any, fills par.
            if (pageParams == null)
            {
                pageParams=new InfoEditParams();
            }
            // Add and AdvanceAdd start a blank voucher dated today, of type JVoucher, with the
            // current user as creator. Every other field keeps the VoucheEditDto default.
            if(pageParams.OperationType==OperationType.Add||pageParams.OperationType==OperationType.AdvanceAdd)
            {
                par.BillDate=DateExtension.CurrentDate;
                par.Type=BillVoucherType.JVoucher;
                par.CreateFullName=LoginUserInfo.FullName;
                
            }
            else if(pageParams.OperationType==OperationType.Modify)
            {
                // Modify loads the stored voucher, with its names and detail lines filled in by
                // GetVoucherInfo.
                par = GetVoucherInfo(new Ac_Bill_Voucher_Index_Dto(){ Id = pageParams.Id});
            }
            else if(pageParams.OperationType==OperationType.Copy)
            {
                // Copy loads the source voucher the same way, then clears its id, period, number,
                // source type and every workflow state, and sets the current user as creator. The
                // copy therefore carries none of the original's identity or numbering, but its
                // detail lines are kept as loaded.
                par = GetVoucherInfo(new Ac_Bill_Voucher_Index_Dto(){ Id = pageParams.Id});
                par.Id=0;
                par.FMonth=0;
                par.FYear=0;
                par.VoucherNo=0;
                par.SourceType = 0;
                par.BillState=BillState.Create;
                par.SignState=BillSignState.None;
                par.RedState=BillRedState.None;
                par.ReviewedState=BillReviewedState.None;
                par.CreateFullName=LoginUserInfo.FullName;
            }  
            // The page template reads these Context entries; obj holds the voucher being edited in
            // every mode.
            Context["obj"] = par;
            var query=new BaseInfoQueryService();
            // Currency and unit lists are passed as strings for the detail grid editors.
            Context["dataCurrency"]=query.GetCurrencylistStr();
            Context["dataPTypeUnit"]=query.GetPTypeUnitlistStr();            
            
            //用户权限:
            Context["Limit_VoucherFind"] = UserPermission.Limit_VoucherFind;
            // These flags let the page show or hide actions. UpdateStatus and Delete recheck the
            // same flags on the server before doing any work.
            Context["Limit_Voucher_Add"] = UserPermission.Limit_Voucher_Add;
            Context["Limit_Voucher_Update"] = UserPermission.Limit_Voucher_Update;
            Context["Limit_Voucher_Delete"] = UserPermission.Limit_Voucher_Delete;
            Context["Limit_Voucher_Discard"] = UserPermission.Limit_Voucher_Discard;
            Context["Limit_Voucher_Discard_Cancel"] = UserPermission.Limit_Voucher_Discard_Cancel;
            Context["Limit_Voucher_Error"] = UserPermission.Limit_Voucher_Error;
            Context["Limit_Voucher_Error_Cancel"] = UserPermission.Limit_Voucher_Error_Cancel;
            Context["Limit_Voucher_Audit"] = UserPermission.Limit_Voucher_Audit;
            Context["Limit_Voucher_Audit_Reverse"] = UserPermission.Limit_Voucher_Audit_Reverse;
            Context["Limit_Voucher_Sign"] = UserPermission.Limit_Voucher_Sign;
            Context["Limit_Voucher_Sign_Cancel"] = UserPermission.Limit_Voucher_Sign_Cancel;
            Context["Limit_Voucher_Book"] = UserPermission.Limit_Voucher_Book;
            Context["Limit_Voucher_Book_Reverse"] = UserPermission.Limit_Voucher_Book_Reverse;
            Context["Limit_Voucher_Red"] = UserPermission.Limit_Voucher_Red;
            Context["Limit_Voucher_Delete"] = UserPermission.Limit_Voucher_Delete;
            Context["Limit_Voucher_Print"] = UserPermission.Limit_Voucher_Print;
            Context["Limit_Voucher_Export"] = UserPermission.Limit_Voucher_Export;
            Context["Limit_Flow_Data_Distribution_Update"] = UserPermission.Limit_Flow_Data_Distribution_Update;
            Context["Limit_Report_AuxiliaryAccountingBalance_Query"] = UserPermission.Limit_Report_AuxiliaryAccountingBalance_Query;
            Context["Limit_Voucher_Source_Bill_Query"] = UserPermission.Limit_Voucher_Source_Bill_Query;
            
            // Financial parameter settings come from the cache and are read once here for the
            // whole page.
            var setting = CacheFinancialParameterSetting.Data;
            //后台管理参数设置
            // 	可以修改凭证号
            Context["AllowModifiedVoucherNo"] = setting.AllowModifiedVoucherNo;
            // 	可以修改凭证
            Context["AllowModifiedVoucher"] = setting.AllowModifiedVoucher;
            // 	审核/制单/记账可以修改别人制作的凭证
            Context["AllowModifiedAssetVoucher"] = setting.AllowModifiedAssetVoucher;
            // 	摘要末尾自动插入“(续)”字样
            Context["VoucherAutoComment"] = setting.VoucherAutoComment;
            // ShowDistributionState is true only when the voucher's DistributionState equals 2. In
            // Add mode par is new, so the value depends on the DTO default.
            Context["ShowDistributionState"] = par.DistributionState == 2;
            // VoucherAddrememberDate is sent through AddClientContext rather than only Context, so
            // client script can read it.
            AddClientContext("VoucherAddrememberDate",setting.VoucherAddrememberDate,true);
        }
            #endregion
        
         /// <summary>
        /// 查询凭证信息
        /// </summary>
        /// <param name="par"></param>
        private VoucheEditDto GetVoucherInfo(Ac_Bill_Voucher_Index_Dto par,VoucheEditDto obj=null)
        {
            // The database is queried only when no DTO is passed and Id is positive; a caller
            // passing obj skips the lookup and goes straight to name and detail resolution.
            if(obj == null && par.Id>0)
            {
                obj=DbManger.Queryable<Ac_Bill_Voucher_Index_Db>().First(p=>p.Id==par.Id).Mapping<VoucheEditDto>();
            }
            if(obj==null)
            {
                CustomError.Check("该凭证不存在");
            }
            // Distinct collapses repeated ids, so each employee is fetched at most once. For
            // example, the same user as creator and reviewer, or several zero ids, count only
            // once.
            var userids=new List<long>(){obj.CreateId,obj.ReviewedId,obj.SignId,obj.BookId,obj.ModifyId}.Distinct().ToArray();
            // The dictionary maps each employee eid to its fullname for the five name fields
            // below.
            var UsersDic=DbManger.Queryable<S3_Bas_Employee_Db>().Where(p=>userids.Contains(p.eid)).ToDictionary(p=>p.eid,p=>p.fullname);
            // A zero id gives an empty name without touching the dictionary. Any other id is
            // looked up by its string form.
            obj.CreateFullName=obj.CreateId==0?string.Empty:UsersDic[obj.CreateId.ToString()].ToString();
            obj.ReviewedFullName = obj.ReviewedId==0?string.Empty:UsersDic[obj.ReviewedId.ToString()].ToString();
            obj.SignFullName =obj.SignId==0?string.Empty: UsersDic[obj.SignId.ToString()].ToString();
            obj.BookFullName = obj.BookId==0?string.Empty:UsersDic[obj.BookId.ToString()].ToString();
            obj.ModifyFullName =obj.ModifyId==0?string.Empty: UsersDic[obj.ModifyId.ToString()].ToString();
            // OldVoucherNo records the number as loaded, separate from VoucherNo.
            obj.OldVoucherNo=obj.VoucherNo;
            // Detail lines are fetched for this single voucher id, and the
            // VoucherShowAccountUserCode setting is passed through to the service.
            obj.Details=IocManager.Resolve<IVoucherService>().GetItems(new []{obj.Id},CacheFinancialParameterSetting.Data.VoucherShowAccountUserCode);
            var s = string.Empty;
            obj.Details.Fill(x =>
                {
                    // ValidContent is true when any of the five Check flags is on. EditCurrency is
                    // set only when ValidCid is 9999, and EditUnit follows ValidQty.
                    x.ValidContent=x.CheckBtype||x.CheckDepartment||x.CheckEmployee||x.CheckBrand||x.CheckPtype;
                    x.EditCurrency=x.ValidCid==9999;
                    x.EditUnit=x.ValidQty;
                    if(x.ValidContent)
                    {
                        // Each checked, non-empty name gets a leading slash, in the order
                        // bfullname, efullname, dfullname, brfullname, pfullname. For example,
                        // CheckBtype with bfullname A and CheckDepartment with dfullname D gives
                        // "/A/D", which the Substring below trims to "A/D".
                        x.Content=(x.CheckBtype&&!x.bfullname.IsNullOrEmpty()?"/"+x.bfullname:s)+
                        (x.CheckEmployee&&!x.efullname.IsNullOrEmpty()?"/"+x.efullname:s)+
                        (x.CheckDepartment&&!x.dfullname.IsNullOrEmpty()?"/"+x.dfullname:s)+
                        (x.CheckBrand&&!x.brfullname.IsNullOrEmpty()?"/"+x.brfullname:s)+
                        (x.CheckPtype&&!x.pfullname.IsNullOrEmpty()?"/"+x.pfullname:s);
                        // When no checked name is present, Content stays empty, so Substring is
                        // applied only to a string that starts with the slash.
                        if(!x.Content.IsNullOrEmpty())
                        {
                           x.Content=x.Content.Substring(1); 
                        }
                    }
                 });

            // Lines are returned sorted by Id, whatever order GetItems produced.
            obj.Details = obj.Details.OrderBy(p => p.Id).ToList();
            return obj;
        }

        /// <summary>
        /// 保存之后，处理凭证附件关系
        /// </summary>
        private void AttachmentProcess(VoucheEditDto par)
        {
            // The voucher DTO is mapped onto an AttachmentDto and saved through AttachmentService.
            var attModel=par.Mapping<AttachmentDto>();
            var attSer = new AttachmentService();
            attSer.Save(attModel);
        }

        /// <summary>
        /// 凭证号自动生成
        /// </summary>
        [WebMethod]
        public ObjResult<int> GetNewVoucherNo(VocherNoCodeDto par)
        {
            // BillDate is normalised with ToBillDate before the MinValue check. A Sid that is not
            // positive falls back to the logged-in user's Sid.
            par.BillDate = par.BillDate.ToBillDate();
            par.Sid = par.Sid<=0? LoginUserInfo.Sid:par.Sid;
            if (par.BillDate == DateTime.MinValue)
            {
                return ObjResult<int>.Error("凭证日期不能为空");
            }
            // VocherBillDataCheck validates the mapped header. A non-empty string is an error
            // message, which is returned with code -1, and no number is generated.
            string strDate = BillDataService.VocherBillDataCheck(par.Mapping<Ac_Bill_Voucher_Index_Db>());
            if (!strDate.IsNullOrEmpty())
            {
                return new ObjResult<int>() { code = -1, message = strDate };
            }

            // A number is produced by BillCodeService only after both the date and the data checks
            // pass.
            return new ObjResult<int>(BillCodeService.GetNewVocherNo(par));
        }


    #region 状态修改
   

        /// <summary>
        /// 状态修改
        /// </summary>
        [WebMethod]
        public ObjResult<bool> UpdateStatus(VoucherOperation operation, long id)
        {
            // Each status operation is paired with its own permission flag. Operations not listed
            // here pass this check.
            if (operation == VoucherOperation.Error && !UserPermission.Limit_Voucher_Error ||
            operation == VoucherOperation.ErrorCancel && !UserPermission.Limit_Voucher_Error_Cancel ||
            operation == VoucherOperation.Discard && !UserPermission.Limit_Voucher_Discard ||
            operation == VoucherOperation.DiscardCancel && !UserPermission.Limit_Voucher_Discard_Cancel ||
            operation == VoucherOperation.Audit && !UserPermission.Limit_Voucher_Audit ||
            operation == VoucherOperation.AuditReverse && !UserPermission.Limit_Voucher_Audit_Reverse ||
            operation == VoucherOperation.Sign && !UserPermission.Limit_Voucher_Sign ||
            operation == VoucherOperation.SignCancel && !UserPermission.Limit_Voucher_Sign_Cancel ||
            operation == VoucherOperation.Book && !UserPermission.Limit_Voucher_Book ||
            operation == VoucherOperation.BookReverse && !UserPermission.Limit_Voucher_Book_Reverse ||
            (operation == VoucherOperation.Red && !UserPermission.Limit_Voucher_Red)
            )
            {
                return this.NoPermissionResult<bool>();
            }

            string Msg = string.Empty;
            // Book, BookReverse and Red go through BookOrRed, and every other operation goes
            // through UpdateStatus. Both return a message that is empty on success.
            if (operation == VoucherOperation.Book||operation==VoucherOperation.BookReverse|| operation == VoucherOperation.Red)
            {
                Msg = new VoucherService().BookOrRed(operation, id);
            }
            else
            {
                Msg = new VoucherService().UpdateStatus(operation, id);
            }
            // For Sign and SignCancel, the cashier journal is processed only after the status
            // change succeeded. It runs inside CustomTry.Execute, and the result below reflects
            // only Msg.
            if (operation == VoucherOperation.Sign || operation == VoucherOperation.SignCancel)
            {
                if (Msg.IsNullOrEmpty())
                {
                    CustomTry.Execute(() => { IocManager.Resolve<ICashierJournalUsingVoucherService>().SignatureProcessing(id, operation); });
                }
            }
            // Success is true exactly when Msg is empty, and Msg is returned alongside it.
            return new ObjResult<bool>(Msg.IsNullOrEmpty()) { message = Msg };
        }



        #endregion
        /// <summary>
        /// 查询单据头
        /// </summary>
        [WebMethod]
        public ObjResult<Ac_Bill_Voucher_Index_Dto> GetBillHead(long id)
        {
            // Only the header row is returned, mapped to the index DTO, without detail lines or
            // employee names.
            var model = DbManger.GetModelById<Ac_Bill_Voucher_Index_Db>(id);
            return new ObjResult<Ac_Bill_Voucher_Index_Dto>(model.Mapping<Ac_Bill_Voucher_Index_Dto>());
        }

        /// <summary>
        /// 单据分页
        /// </summary>
        [WebMethod]
        public ObjResult<VoucheEditDto> LoadBill(Ac_Bill_Voucher_Index_Dto par)
        {
            // Finds the voucher with the given Type and VoucherNo. When several share that number,
            // the latest BillDate wins, then the higher VoucherNo.
            var id=DbManger.Ado.GetLong(@"select top 1 id from Ac_Bill_Voucher_Index where  Type = @type and VoucherNo = @voucherNo order by BillDate desc,VoucherNo desc ", new { type = (int) par.Type, voucherNo = par.VoucherNo });
            // An id of 0 is treated as not found and answered with an empty VoucheEditDto rather
            // than an error.
            if(id==0)
            {
                return new ObjResult<VoucheEditDto>(new VoucheEditDto());  
            }
            par.Id=id;
            return new ObjResult<VoucheEditDto>(GetVoucherInfo(par));
        }

        /// <summary>
        /// 调用模板
        /// </summary>
        [WebMethod]
        public ObjResult<VoucheEditDto> UsingTemplate(long id)
        {
            // The voucher carries only the template's detail lines; header fields keep their
            // defaults.
            var par=new VoucheEditDto()
            {
                Details = IocManager.Resolve<IVoucherService>().GetItemsByTemplateId(id)
            };
            var s = string.Empty;

            // ValidContent, EditCurrency, EditUnit and Content are derived exactly as in
            // GetVoucherInfo, so template lines display like loaded lines.
            par.Details.Fill(x =>
            {
                x.ValidContent = x.CheckBtype||x.CheckDepartment||x.CheckEmployee||x.CheckBrand||x.CheckPtype;
                x.EditCurrency = x.ValidCid == 9999;
                x.EditUnit = x.ValidQty;
                if (x.ValidContent)
                {
                    x.Content = (x.CheckBtype && !x.bfullname.IsNullOrEmpty() ? "/" + x.bfullname : s) +
                    (x.CheckEmployee && !x.efullname.IsNullOrEmpty() ? "/" + x.efullname : s) +
                    (x.CheckDepartment && !x.dfullname.IsNullOrEmpty() ? "/" + x.dfullname : s) +
                    (x.CheckBrand && !x.brfullname.IsNullOrEmpty() ? "/" + x.brfullname : s) +
                    (x.CheckPtype && !x.pfullname.IsNullOrEmpty() ? "/" + x.pfullname : s);
                    if (!x.Content.IsNullOrEmpty())
                    {
                        x.Content=x.Content.Substring(1); 
                    }
                }
            });
            par.Details = par.Details.OrderBy(p => p.Id).ToList();
            return new ObjResult<VoucheEditDto>(par);
        }
        

        #region 删除凭证
        /// <summary>
        /// 删除凭证
        /// </summary>
        /// <param name="id"></param>
        [WebMethod]
        public ObjResult<bool> Delete(long id)
        {
            // Deletion is refused before any service call when the user lacks
            // Limit_Voucher_Delete.
            if (!UserPermission.Limit_Voucher_Delete)
            {
                return this.NoPermissionResult<bool>();
            }
            // DeleteVoucher returns a message that is empty on success; that emptiness becomes the
            // boolean result.
            var msg = new VoucherService().DeleteVoucher(id);
            return new ObjResult<bool>(msg.IsNullOrEmpty()) { message = msg };
        }
        #endregion

        /// <summary>
        /// 更新附件个数
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<bool> UpdateAttachmentQty(Ac_Bill_Voucher_Index_Dto par)
        {
            // Only a voucher with this Id and SourceType 6 is updated. For any other voucher the
            // affected count is 0 and the result is false.
            return new ObjResult<bool>(DbManger.Updateable<Ac_Bill_Voucher_Index_Db>(p => new Ac_Bill_Voucher_Index_Db() { AttachCount = par.AttachCount }, it => it.Id == par.Id&&it.SourceType==6) > 0);
        }
        /// <summary>
        /// 自动分录查询凭证还有资金账户明细数据
        /// </summary>
        [WebMethod]
        public ObjResult<bool> CheckVoucherHasFundsAccount(long voucherId)
        {
            // A non-positive id answers false without querying.
            if (voucherId <= 0)
            {
                return new ObjResult<bool>(false);
            }
            bool isHasFundsAccount = new FlowAtuoDistributionService().CheckVoucherHasFundsAccount(voucherId);
            return new ObjResult<bool>(isHasFundsAccount);
        }

        /// <summary>
        /// 根据分录关联关系，返回最后一条绿色单据URL
        /// </summary>
        [WebMethod]
        public ObjResult<VoucherBusinessBillDto> GetBillUrl(long voucherId)
        {
            if (voucherId <= 0)
                return ObjResult<VoucherBusinessBillDto>.Error("凭证id异常");

            // With exactly one relation row, both BillType and BillNumberId are selected.
            // Otherwise only the first BillType is selected and BillNumberId keeps its default, so
            // no URL is requested. With no rows, result is null.
            var sqlStr = @"if ( select count(1)  from Ac_Bill_Voucher_Relation where VoucherId = @voucherId ) = 1
begin select BillType,BillNumberId  from Ac_Bill_Voucher_Relation where VoucherId = @voucherId  end
else begin select top 1 BillType  from Ac_Bill_Voucher_Relation where VoucherId = @voucherId  end ";
             var result = DbManger.Ado.SqlQuerySingle<VoucherBusinessBillDto>(sqlStr, new
            { voucherId = voucherId });
            // A missing relation is returned as a normal result carrying null, not as an error.
            if(result==null)
            {
                return new ObjResult<VoucherBusinessBillDto>(result);
            }
            if(result.BillNumberId>0)
            {
                // The URL is resolved by BillType. Any Code other than 200 becomes an error that
                // carries the service message.
                SdkResult<BillLoadUrl> sdkResult=IocManager.Resolve<IS3BillShowService>().GetBillUrl(result.BillType);
                if(sdkResult.Code!=200)
                {
                   return ObjResult<VoucherBusinessBillDto>.Error($@"获取单据URL异常：{sdkResult.Message??string.Empty}");
                }
                result.BillUrl=sdkResult.MetaData.Url;
            }
           return new ObjResult<VoucherBusinessBillDto>(result);          
        }
    }
}
