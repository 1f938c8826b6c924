/*
 * Backs a unit-picker page. Initialize marks add, modify and delete as permitted for the view and
 * supplies an in-memory data provider that lists units from Bas_PType_Unit, optionally filtered.
 * Delete removes one unit through the unit service and clears the script cache. GetMaxUsercode
 * reports the largest user code.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Service;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    [NeedLogin]
    public class PtypeUnitSelector : ParamsPagerController<PTypeUnitSelectorParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["PermitedToAdd"] = true;
            Context["PermitedToModify"] = true;
            Context["PermitedToDelete"] = true;
            Context["ifmult"] = pageParams.IfMult;
            Context["Units"] = new PTypeUnitSelectorDataProvider(pageParams);
        }

        [WebMethod]
        public void Delete(int id)
        {
            using (var service = BasicConfigModuleDependencyProvider.Default.GetService<IPtypeUnitService>())
            {
                var deleteEntity = new PtypeUnitDto { UId = id };
                service.Object.DoDelete(deleteEntity);
                // Clears the whole script cache after a delete so cached lists do not keep showing
                // the removed unit. This runs inside the using block, before the service is
                // disposed.
                Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            }
        }



        /// <summary>
        /// 获取最大的userCode
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxUsercode()
        {
            // UserCode is ordered as text, so the top value is the greatest string. A null result
            // becomes an empty string.
            var sql = "select top 1 UserCode from Bas_PType_Unit order by UserCode desc";
            string id = "";
            using (var instance = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                id = instance.ExecuteScalar<string>(sql);
            }
            if (id != null)
            {
                return id;
            }
            else
            {
                return "";
            }

        }
    }


    [Serializable]
    public class PTypeUnitSelectorParams : PageBaseParams
    {
        public string FilterKey { get; set; }
        public bool IfMult { get; set; }

    }

    [Serializable]
    public class PTypeUnitSelectorDataProvider : MemoryDataProviderBase<PTypeUnitSelectorParams>
    {
        protected string FilterKey { get; set; }

        /// <summary>
        /// Keeps its own copy of FilterKey, which Query reads on every load.
        /// </summary>
        public PTypeUnitSelectorDataProvider(PTypeUnitSelectorParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            FilterKey = queryParams.FilterKey;

        }

        protected override DataTable Query()
        {
            using (var instance = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // A null filter returns every unit unsorted. Any other value is matched as a
                // substring of UserCode or FullName, and the results are ordered by UserCode.
                if (FilterKey == null)
                {
                    return instance.QueryDataTable(@"SELECT  uid,usercode,fullname,comment FROM Bas_PType_Unit ");
                }
                else
                {
                    var dbDataParams = new SqlDbParameters();
                    dbDataParams.Add("@Filter", FilterKey);

                    return instance.QueryDataTable(@"SELECT  uid,usercode,fullname,comment FROM Bas_PType_Unit where UserCode like'%'+@Filter+'%' or FullName like '%'+@Filter+'%' order by UserCode ", dbDataParams);
                }
            }
        }



        /// <summary>
        /// Updates both the stored params and the local copy, so the next Query uses the new
        /// filter.
        /// </summary>
        public override void SetQueryParams(PTypeUnitSelectorParams argument)
        {
            queryParams.FilterKey = argument.FilterKey;
            FilterKey = argument.FilterKey;
        }
      
    }
}
