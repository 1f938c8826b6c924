/*
 * Builds the history of unit changes for the product whose id is given at construction. DoQuery
 * unions two sources. Rate changes from Bas_PType_ChangeRate fill the rate columns and leave the
 * name columns empty. Base unit changes from Bas_PType_BasUnitChange with a non-zero OldUid leave
 * the rates null and fill the new and old unit names. The query lists rate changes even when the
 * unit or employee is missing, but unit changes only when both match. Dates are formatted with
 * style 21, year first, so sorting the text descending lists the newest changes first.
 */
using System;
using System.Linq;

using JalviTec.ORM;


using System.Data;
using TelriDor.DbConnection;

using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Common;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype.DataSources
{
    /// <summary>
    /// 商品化单位进率变更历史记录日志
    /// </summary>
    [Serializable]
    public class PTypeTransRatesPagerDataSource : DbPagerDataSource<PtypeTranslatesPageParams>
    {
        protected int Id { get; set; }
        protected int unitid { get; set; }
        public PTypeTransRatesPagerDataSource(int id, int uid)
        {
            Id = id;
            unitid = uid;
        }
        protected override DataTable DoQuery()
        {
            using (DbHelper db = CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                // Only Id filters the query; both halves of the union bind to the same @PID value.
                db.AddParameter("@PID", this.Id);
                return db.ExecuteSQL(@"select * from(
select b.FullName,e.fullname as updateename, CONVERT(varchar(100),a.UpdateDate, 21) as updatedate, a.UnitRateFirst, a.UnitRateSecond,'' as newfullname,'' as oldfullname from Bas_PType_ChangeRate a  left 
           join Bas_PType_Unit b ON a.UId = b.UId LEFT JOIN Bas_Employee e ON e.EID=A.UpdateEid where a.PID =@PID
union all 
select pu.FullName,e.fullname as updateename, CONVERT(varchar(100),puc.UpdateDate, 21) as updatedate,null as UnitRateFirst,null as UnitRateSecond,pu.FullName as newfullname,puc.olduname as oldfullname 
from Bas_PType_BasUnitChange puc inner join Bas_PType_Unit pu on puc.uid=pu.UId inner join Bas_Employee e on puc.UpdateEid=e.EID where puc.PID =@PID and puc.OldUid!=0 )t 
order by t.updatedate desc
           ");
            }
        }
    }
}
