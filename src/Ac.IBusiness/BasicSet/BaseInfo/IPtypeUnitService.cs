/*
 * Contract for unit records: list all, get one by id, or find the first that matches an expression
 * over the database entity.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Ac.IBusiness.BasicSet.BaseInfo
{
    public interface IPtypeUnitService
    {
        List<Ac_Bas_PType_Unit_Dto> GetList();

        Ac_Bas_PType_Unit_Dto GetModel(long id);

        Ac_Bas_PType_Unit_Dto GetFirst(Expression<Func<S3_Bas_PType_Unit_Db, bool>> expression);
    }
}
