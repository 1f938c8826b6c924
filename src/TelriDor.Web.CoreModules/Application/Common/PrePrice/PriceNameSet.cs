/*
 * Reads every row of Bas_PriceNameSet into PriceNameDto objects without any filter;
 * PriceNameSetUtils calls it to fill its shared cache. Each call opens a fresh database context
 * from the injected factory and disposes it before returning.
 */
using Galbenia.Web.Ajax;
using TelriDor.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Stock.Windows.CargoChange.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Repositories;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Common.PrePrice
{

    /// <summary>
    /// 对象价格集合对象
    /// </summary>
    public class PriceNameSet
    {
        private IDbContextFactory _dbConnectionFacotry;
        public PriceNameSet(IDbContextFactory dbConnectionFacotry)
        {
            this._dbConnectionFacotry = dbConnectionFacotry;
        }
        /// <summary>
        /// 获取对象集合
        /// </summary>
        /// <returns></returns>
        public List<PriceNameDto> GetListData()
        {  
            string _sql = string.Concat("SELECT id,filedname,defaultname,setname,LimitValue  FROM  Bas_PriceNameSet");
            using (IDbContext dbContext = _dbConnectionFacotry.Create())
            {
                // ToList reads all rows while the context is still open, so the returned list
                // stays usable after the using block disposes it.
                List<PriceNameDto> item = dbContext.Query<PriceNameDto>(_sql).ToList();
                return item; 
            }
        } 
    }
}
