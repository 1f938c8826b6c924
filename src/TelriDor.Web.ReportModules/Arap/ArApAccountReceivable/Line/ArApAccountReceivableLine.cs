/*
 * Prepares the line-style receivable page: after base initialization it loads a currency list,
 * creates an ArApAccountReceivableLineDataProvider on pageParams and sets the report name in the
 * context. GetPageInfo supplies only a title.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable.Line
{
    /// <summary>
    /// 应收账款查询.线型
    /// </summary>
    public class ArApAccountReceivableLine : ReportBaseController<ArApAccountReceivableLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["accurrency"] = GetAC_CURRENCY();
            Context["ArApCxListDataSource"] = new ArApAccountReceivableLineDataProvider(pageParams);
            Context["reportname"] = "应收线型查询";
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "应收查询线性表"
            };
        }

        /// <summary>
        /// Selects only the currency row whose cid equals pageParams.Cid. When Cid is the string
        /// "0", an entry with cid 0 and the all-currencies name is put first. So for "0" the list
        /// starts with that entry, and for "3" it holds just the matching row, if any.
        /// </summary>
        private Galbenia.Web.Script.IHashObjectList GetAC_CURRENCY()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@cid", pageParams.Cid);
                var accurrency = dbContext.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency where cid=@cid", param);
                if (pageParams.Cid == "0")
                    accurrency.Insert(0, new HashObject { { "cid", 0 }, { "cfullname", "所有币种" } });
                return accurrency;
            }
        }
    }
}
