/*
 * Backs a paged list page of express companies and its Ajax actions on the Bas_ExpressCompany
 * table. Initialize hands the view a data provider built from the page parameters, plus six limit
 * settings, through Context. Each web method opens its own connection from the resolved
 * IDbContextFactory, runs one SQL batch with named parameters and disposes the connection
 * afterwards.
 */
#region

using TelriDor.Web.Config;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using Galbenia.Web;
using TelriDor;
using TelriDor.DbConnection;

#endregion

namespace TelriDor.Web.BasicConfigModules.ExpressSet {
    /// <summary>
    /// 快递管理列表
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof (ExpCmpLimitValidator), ExpCmpLimit.SeePage)]
    public class ExpressCMPManagement : ParamsPagerController<ExpressPageParam> {
        /// <summary>
        /// The view reads these Context keys: DataList gets a provider bound to the current
        /// pageParams, and each other key holds one LimitSetting value.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            Context["DataList"] = new ExpressDataProvider(pageParams);
            Context["stop"] = LimitSetting.LIMIT_EXPRESSCMP_BASE_STOP;
            Context["modify"] = LimitSetting.LIMIT_EXPRESSCMP_BASE_MODIFY;
            Context["print"] = LimitSetting.LIMIT_EXPRESSCMP_BASE_PRINT;
            Context["delete"] = LimitSetting.LIMIT_EXPRESSCMP_BASE_DELETE;
            Context["export"] = LimitSetting.LIMIT_EXPRESSCMP_BASE_EXPORT;
            Context["add"] = LimitSetting.LIMIT_EXPRESSCMP_BASE_ADD;
        }

        #region Ajax 方法

        [WebMethod]
        [MethodAuthority(ExpCmpLimit.Stop)]
        public string StopOr(string id, int del) {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var parameters = new SqlDbParameters();
                parameters.Add("@id", id);
                parameters.Add("@del", del);
                // id is a comma-separated list that f_split breaks up and that is joined on its
                // column a, so "3,5" with del=1 sets Deleted=1 on rows 3 and 5; ids without a row
                // are ignored.
                var sql = @"update e set Deleted=@del from  Bas_ExpressCompany e inner join f_split(@id,',') f on e.id=f.a ";
                conn.Execute(sql, parameters,conn.Transaction);
                return "";
            }
        }

        [WebMethod]
        [MethodAuthority(ExpCmpLimit.Delete)]
        public int Delete(string id) {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var parameters = new SqlDbParameters();
                parameters.Add("@id", id);
                // The left joins keep only companies that no bas_btype or bill_ses row references;
                // for "3,5" with a bill_ses row pointing at 5, only 3 is deleted and the method
                // returns what Execute reports.
                var sql = @"delete e from Bas_ExpressCompany e inner join f_split(@id,',') f on e.id=f.a left join bas_btype b on e.id=b.expressid left join bill_ses bs on bs.expressid=e.id
where isnull(b.bid,0)=0 and isnull(bs.ID,0)=0";
                return conn.Execute(sql, parameters,conn.Transaction);
            }
        }

        [WebMethod]
        [MethodAuthority(ExpCmpLimit.Delete)]
        public int DeleteAll() {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var parameters = new SqlDbParameters();
                // Applies the same reference check as Delete, but to every row already marked
                // deleted=1 rather than a given id list, so no parameters are added.
                var sql = @"delete e from Bas_ExpressCompany e  left join bas_btype b on e.id=b.expressid left join bill_ses bs on bs.expressid=e.id 
where e.deleted=1 and isnull(b.bid,0)=0 and isnull(bs.ID,0)=0 ";
                return conn.Execute(sql, parameters,conn.Transaction);
            }
        }

        [WebMethod]
        [MethodAuthority(ExpCmpLimit.Modify)]
        public string Default(int id) {
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var parameters = new SqlDbParameters();
                parameters.Add("@id", id);
                // Setting the chosen row first and then clearing every other default leaves at
                // most one default; if id matches no row, the second statement still clears all
                // defaults.
                var sql =
                    @"update Bas_ExpressCompany set IsDefault=1 where ID=@id;
update Bas_ExpressCompany set IsDefault=0 where ID!=@id and IsDefault=1;";
                conn.Execute(sql, parameters,conn.Transaction);
                return "";
            }
        }

        #endregion
    }
}
