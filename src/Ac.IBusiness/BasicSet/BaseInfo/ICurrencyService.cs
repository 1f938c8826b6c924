/*
 * Contract for listing currencies and finding the first currency that matches an expression over
 * the database entity.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Ac.IBusiness.BasicSet.BaseInfo
{
    public interface ICurrencyService
    {
        List<Ac_Bas_Currency_Dto> Getlist();
        Ac_Bas_Currency_Dto GetFirst(Expression<Func<S3_Ac_Currency_Db, bool>> expression);
    }
}
