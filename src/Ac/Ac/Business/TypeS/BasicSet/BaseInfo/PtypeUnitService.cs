/*
 * Reads product-unit rows from S3_Bas_PType_Unit_Db and maps them to Ac_Bas_PType_Unit_Dto, either
 * by a filter from the caller, all at once, or by the UId key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Core;
using Ac.IBusiness.BasicSet.BaseInfo;
using Models;

namespace Ac.Business.TypeS.BasicSet.BaseInfo
{
    public class PtypeUnitService : IPtypeUnitService
    {
        /// <summary>
        /// 根据条件查询-中间表
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public Ac_Bas_PType_Unit_Dto GetFirst(System.Linq.Expressions.Expression<System.Func<Models.S3_Bas_PType_Unit_Db, bool>> expression)
        {
            return ObjectMapper.Mapping<Ac_Bas_PType_Unit_Dto>(DbManger.GetFirst(expression));
        }

        public List<Ac_Bas_PType_Unit_Dto> GetList()
        {
            // No filter is applied, so every unit row is loaded and mapped.
            var res = DbManger.GetList<S3_Bas_PType_Unit_Db>();
            return ObjectMapper.MappingList<Ac_Bas_PType_Unit_Dto>(res);
        }

        public Ac_Bas_PType_Unit_Dto GetModel(long id)
        {
            // Looks the row up by UId and takes the first match.
            var res = DbManger.Queryable<S3_Bas_PType_Unit_Db>().Where(p => p.UId == id).First();

            return ObjectMapper.Mapping<Ac_Bas_PType_Unit_Dto>(res);
        }

    }
}
