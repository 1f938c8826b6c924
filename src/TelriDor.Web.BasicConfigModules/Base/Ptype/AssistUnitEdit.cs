/*
 * Backs a page for a product's auxiliary units. Initialize copies the unit lists from the page
 * parameters into the view context. UpdateAuxiliaryUnits prunes the stored auxiliary-unit rows of
 * one product so that only the unit ids the client still sends remain.
 */
using System;
using System.Collections.Generic;
using Galbenia.Language;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Galbenia.Exceptions;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    [NeedLogin]
    public class PtypeAssistsUnit : ParamsPagerController<PTypeAuxiliaryUnitPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Both lists come straight from the page parameters and nothing is queried here, so
            // the caller must fill them before the page opens.
            Context["AssistUnits"] = pageParams.AssistUnits;
            Context["Units"] = pageParams.Units;
        }

        [WebMethod]
        public void UpdateAuxiliaryUnits(List<int> uidlist,int pid)
        {
            // Builds a comma list from the ids, for example [5, 9] gives "5,9". The list is
            // written into the SQL text because an IN list cannot be bound as one parameter.
            string uids = "";
            var count = uidlist.Count;
            if (count == 1)
            {
                uids = uidlist[0].ToString();
            }else if (count == 2)
            {
                uids = uidlist[0].ToString() + "," + uidlist[1].ToString();
            }
            else if(count == 3)
            {
                uids = uidlist[0].ToString() + "," + uidlist[1].ToString()+","+ uidlist[2].ToString();
            }
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbDataParam = new SqlDbParameters();
                dbDataParam.Add("@uid", uids);
                dbDataParam.Add("@pid", pid);

                // An empty list deletes every auxiliary unit of product pid. Otherwise only rows
                // whose UID is outside the list are removed, and nothing is inserted here.
                if (count == 0)
                {
                    dbContext.Execute($" DELETE FROM Bas_PType_AuxiliaryUnits WHERE PID=@pid", dbDataParam);
                }
                else
                {
                    dbContext.Execute($" DELETE FROM Bas_PType_AuxiliaryUnits WHERE UID NOT IN({uids}) AND PID=@pid", dbDataParam);
                }
            }
        }
    }

    [Serializable]
    public class PTypeAuxiliaryUnitPageParams : PageBaseParams
    {
        public HashObjectList AssistUnits { get; set; }

        public HashObjectList Units { get; set; }
    }
}
