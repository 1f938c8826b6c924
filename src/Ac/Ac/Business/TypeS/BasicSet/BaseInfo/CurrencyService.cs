/*
 * Reads settlement currencies from S3_Ac_Currency_Db and maps them to Ac_Bas_Currency_Dto.
 * GetFirst applies a filter supplied by the caller, while Getlist returns every currency whose
 * deleted flag is false.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Ac.Core;
using Ac.IBusiness.BasicSet.BaseInfo;
using Models;

namespace Ac.Business.TypeS.BasicSet.BaseInfo
{
    /// <summary>
    /// 结算币种
    /// </summary>
    public class CurrencyService : ICurrencyService
    {
        public Ac_Bas_Currency_Dto GetFirst(Expression<System.Func<S3_Ac_Currency_Db, bool>> expression)
        {
            var res = DbManger.GetFirst(expression);
            return ObjectMapper.Mapping<Ac_Bas_Currency_Dto>(res);
        }

        public List<Ac_Bas_Currency_Dto> Getlist()
        {
            var list = DbManger.GetList<S3_Ac_Currency_Db>(p => p.deleted == false);
            var mlist = ObjectMapper.MappingList<Ac_Bas_Currency_Dto>(list);
            return mlist;
        }


    }
}
