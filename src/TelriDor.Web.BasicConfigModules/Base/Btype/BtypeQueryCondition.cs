/*
 * Prepares the query-condition page for trading units. Initialize picks a customer or supplier
 * title from the parent id and sets a default date range that runs from the earliest
 * Bas_BType_Assist creation date to today.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Btype
{
    [NeedLogin]
    public class BtypeQueryCondition : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // Substring(0, 5) needs a parid of at least five characters. A prefix of "00001" gives
            // 客户, and any other prefix gives 供货商.
            Context["title"] = (pageParams["parid"].ToString().Substring(0, 5) == "00001" ? "客户" : "供货商");
            // Both dates use yyyy-MM-dd. For example, if the earliest assist record was created on
            // 2021-03-04, the range opens at "2021-03-04".
            Context["startdate"] = GetMinCreateDate().ToString("yyyy-MM-dd");
            Context["enddate"] = DateTime.Now.ToString("yyyy-MM-dd");

            Context["isexpresssettings"] = UserConfigSetting.UseBillelectronicsPrint;
        }


        /// <summary>
        /// 获取帐套创建时间
        /// </summary>
        /// <returns></returns>
        private DateTime IfParidCarrier()
        {
            // Reads from the master database rather than the account database, matching the
            // session's database name against FMD_AccountList.
            using (var context = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                var dbname = SessionManager.DataBase;
                SqlDbParameters _params = new SqlDbParameters();
                _params.Add("@dbname", dbname);
                return context.ExecuteScalar<DateTime>("SELECT CreateTime FROM dbo.FMD_AccountList WHERE DBName = @dbname", _params);
            }
        }

        /// <summary>
        /// 获取帐套中最早创建时间
        /// </summary>
        /// <returns></returns>
        private DateTime GetMinCreateDate()
        {

            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                // When the table has no rows, MIN gives NULL and ISNULL substitutes its fallback
                // expression, so the scalar is never NULL.
                return context.ExecuteScalar<DateTime>("SELECT ISNULL(MIN(CreateDate),1900-01-01) FROM Bas_BType_Assist ");
            }

        }
    }
}
