/*
 * Saves an express company. An invalid DTO or a duplicate FullName is refused. Otherwise a new row
 * is inserted when ID is zero or below, and the row with that ID is updated otherwise. The result
 * is a string: empty on success, or a validation message, the duplicate message, or an exception's
 * message.
 */
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.ExpressSet;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Application.Services.ExpressSet
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class ExpressSetAppService : IExpressSetAppService, ITransientDependency
    {
        public string SaveExpress(SaveExpressCMPInPut dto)
        {
            // Only the first validation message is returned to the caller.
            if (!dto.IsValid) return dto.Errors.FirstOrDefault().ErrorMessage;

            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    //.2024.01.13 快递公司 插入新数据时需要填充showorder
                    var sqlparam = new SqlDbParameters();
                    // One parameter set serves the duplicate check, the insert and the update.
                    // ShowOrder and IsDefault are not bound: the insert computes them in SQL and
                    // the update leaves them as stored.
                    sqlparam.Add("@id", dto.ID);
                    sqlparam.Add("@fullname", dto.FullName);
                    sqlparam.Add("@dealrange", dto.DealRange);
                    sqlparam.Add("@usercode", dto.UserCode);
                    sqlparam.Add("@lar", dto.LAR);
                    sqlparam.Add("@bpn", dto.BPN);
                    sqlparam.Add("@tel", dto.Tel);
                    sqlparam.Add("@mobile", dto.Mobile);
                    sqlparam.Add("@postcode", dto.PostCode);
                    sqlparam.Add("@registrationcode", dto.RegistrationCode);
                    sqlparam.Add("@sesaccount", dto.SESAccount);
                    sqlparam.Add("@sespassword", dto.SESPassWord);
                    sqlparam.Add("@monthcode", dto.MonthCode);
                    sqlparam.Add("@inboundarea", dto.InBoundArea);
                    sqlparam.Add("@isqueryservice", dto.IsQueryService);
                    sqlparam.Add("@printmode", dto.PrintMode);
                    sqlparam.Add("@isexpress", dto.IsExpress);
                    sqlparam.Add("@shipperid", dto.ShipperID);
                    sqlparam.Add("@templateid", dto.TemplateId);
                    sqlparam.Add("@expressman", dto.ExpressMan);
                    sqlparam.Add("@datatype", dto.DataType);
                    
                    //快递公司重复校验
                    if (db.QueryFirstOrDefault<int>("select COUNT(*) from Bas_ExpressCompany where FullName=@fullname and ID!=@id",sqlparam)>0)
                        return "公司名称不允许重复";

                    // The duplicate check excludes the record's own ID, so saving an existing row
                    // under its current name passes.
                    if (dto.ID <= 0)
                    {
                        // IsDefault becomes 1 only when the table is empty. ShowOrder is one more
                        // than the ShowOrder of the highest-ID row, and the unioned (0,0) row
                        // yields 1 on an empty table. If the highest-ID row has ShowOrder 7, the
                        // new row gets 8.
                        var sql = @"declare @isdefault int=0;
if not exists(select * from Bas_ExpressCompany)
	set @isdefault=1
insert into Bas_ExpressCompany(FullName,DealRange,UserCode,LAR,BPN,Tel,Mobile,PostCode,RegistrationCode,SESAccount,SESPassWord,MonthCode,InBoundArea,IsQueryService,PrintMode,IsExpress,ShipperID,TemplateId,ExpressMan,IsDefault,datatype,showorder)
select top 1 @fullname,@dealrange,@usercode,@lar,@bpn,@tel,@mobile,@postcode,@registrationcode,@sesaccount,@sespassword,@monthcode,@inboundarea,@isqueryservice,@printmode,@isexpress,@shipperid,@templateid,@expressman,@isdefault,@datatype,isnull(showorder,0)+1 from (select ID,ShowOrder from Bas_ExpressCompany union all (select 0,0))t order by id desc";

                        
                        db.Execute(sql, sqlparam, db.Transaction);
                    }
                    else
                    {
                        var sql = @"update Bas_ExpressCompany set FullName=@fullname,DealRange=@dealrange,UserCode=@usercode,LAR=@lar,BPN=@bpn,Tel=@tel,Mobile=@mobile,PostCode=@postcode,RegistrationCode=@registrationcode,
SESAccount=@sesaccount,SESPassWord=@sespassword,MonthCode=@monthcode,InBoundArea=@inboundarea,IsQueryService=@isqueryservice,PrintMode=@printmode,IsExpress=@isexpress,ShipperID=@shipperid,TemplateId=@templateid,ExpressMan=@expressman,datatype=@datatype
where id=@id";
                        // Updates the row matching dto.ID and leaves IsDefault, ShowOrder and
                        // Deleted unchanged.
                        db.Execute(sql, sqlparam, db.Transaction);
                    }
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Failures come back as the save result text instead of being thrown.
                return ex.Message;
            }
        }
    }
}
