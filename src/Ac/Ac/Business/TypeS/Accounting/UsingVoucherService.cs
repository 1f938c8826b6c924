/*
 * Returns one page of common voucher templates for a single Sid, narrowed by optional type and
 * text filters. Each template is inner-joined to its S3_Bas_SType_Db row to pick up that row's
 * fullname, and the results are ordered by UserCode.
 */
using Ac.Business.Core;
using Ac.IBusiness.Accounting;
using Ac.Model.Accounting;
using Ac.Model.Enum.Voucher;
using Ac.Model.QueryParams.Accounting;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Core.Session;

namespace Ac.Business.TypeS.Accounting
{
    public class UsingVoucherService : IUsingVoucherService
    {
        public List<Ac_Bas_Common_Voucher_Dto> GetPageList(Ac_Bas_Common_Voucher_Dto par, int pageIndex, int pageSize, ref int totalCount)
        {
            var exp = new Expressionable<Ac_Bas_Common_Voucher_Db>();
            // The Sid filter always applies, so par.Sid must be set or nothing matches.
            exp.And(v => v.Sid == par.Sid);
            // A Type of 0 or less turns the type filter off.
            exp.AndIF(par.Type > 0, v => v.Type == par.Type);
            // Null or empty text filters are skipped. A filter that is present becomes a substring
            // match, not an exact match.
            exp.AndIF(!par.UserCode.IsNullOrEmpty(), v => v.UserCode.Contains(par.UserCode));
            exp.AndIF(!par.FullName.IsNullOrEmpty(),v => v.FullName.Contains(par.FullName));
            exp.AndIF(!par.Comment.IsNullOrEmpty(),v => v.Comment.Contains(par.Comment)); 

            // The inner join drops any template with no matching S3_Bas_SType_Db row. ToPageList
            // returns only the requested page and sets totalCount to the count of all matching
            // rows.
            var dbList = DbManger.Queryable<Ac_Bas_Common_Voucher_Db, S3_Bas_SType_Db>((v, s3) => new object[] {
                    JoinType.Inner, v.Sid == s3.sid}).Where(exp.ToExpression()).OrderBy((v,s3)=>v.UserCode).Select((v, s3) => new Ac_Bas_Common_Voucher_Dto
                {
                    Id = v.Id,
                    sfullname = s3.fullname,
                    Type = v.Type,
                    UserCode = v.UserCode,
                    FullName = v.FullName,
                    Comment =v.Comment
                }).ToPageList(pageIndex, pageSize, ref totalCount);
            return dbList;
        }
    }
}
