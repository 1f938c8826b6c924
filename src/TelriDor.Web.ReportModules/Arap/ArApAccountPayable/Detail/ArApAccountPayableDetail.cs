/*
 * Builds the payables detail report page for one counterparty over a date range. Initialize first
 * calls GetPreArApTotal, which asks the Gp_GetBeforeArOrApYsYf procedure for the balance brought
 * forward as two amounts. It stores both on pageParams and shows them formatted. It then hands
 * those same parameters to ArApAccountPayableDetailDataProvider, which carries the running
 * balances on from them. GetAC_CURRENCY supplies the currency list for the header, and GetLoadUrl
 * lets the page open a source bill by its type.
 */
using System;
using System.Linq;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable.Detail
{
	public class ArApAccountPayableDetail : ReportBaseController<ArApAccountPayableDetailPageParam>
	{
		public override void Initialize()
		{
			base.Initialize();

			// Index 0 holds the execute result, 1 pretotal and 2 npretotal, matching the array
			// built at the end of GetPreArApTotal.
			object[] preTotal = this.GetPreArApTotal(this.pageParams);

			decimal oldPreTotal = Convert.ToDecimal(preTotal[1]);
			decimal oldNewPreTotal = Convert.ToDecimal(preTotal[2]);
			this.pageParams.Pretotal = oldPreTotal;
			this.pageParams.nPretotal = oldNewPreTotal;
			// The context gets formatted strings for display, while pageParams keeps the raw
			// decimals used for arithmetic.
			this.Context["pretotal"] = DigitConfigSetting.FormattingData(oldPreTotal, DigitType.Price);
			this.Context["npretotal"] = DigitConfigSetting.FormattingData(oldNewPreTotal, DigitType.Price);

			this.Context["startdate"] = this.pageParams.StartDate;
			this.Context["enddate"] = this.pageParams.EndDate;
			this.Context["bfullname"] = this.pageParams.FullName;
			this.Context["accurrency"] = this.GetAC_CURRENCY();
			// The provider gets these same parameters. Its running balances start from Pretotal
			// and nPretotal on the parameters, which hold the values computed above.
			this.Context["ArApCxListDataSource"] = new ArApAccountPayableDetailDataProvider(this.pageParams);

			this.Context["reportname"] = "应付明细查询";
		}

		public override ReportPageInfo GetPageInfo()
		{
			return new ReportPageInfo()
			{
				PageTitle = "应付明细表"
			};
		}


		/// <summary>
		/// 转向 单据
		/// </summary>
		/// <param name="billtype"></param>
		/// <returns></returns>
		[WebMethod]
		public BillLoadUrl GetLoadUrl(int billtype)
		{
			return SelectorUtilsService.GetLoadUrl(billtype);
		}


		private IHashObjectList GetAC_CURRENCY()
		{
			using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
			{
				SqlDbParameters dbParams = new SqlDbParameters();
				dbParams.Add("@cid", this.pageParams.Cid);
				IHashObjectList objectList = dbContext.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency where cid=@cid", param: dbParams);
				// Cid is compared as the string "0". In that case an extra entry with cid 0 and
				// the all-currencies name goes in at index 0, ahead of any rows the query returned
				// for that id.
				if (this.pageParams.Cid == "0")
				{
					objectList.Insert(0, new HashObject { { "cid", 0 }, { "cfullname", "所有币种" } });
				}
				return objectList;
			}
		}

        /// <summary>
        /// 获取前期的往来对账汇总
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        [WebMethod]
        public object[] GetPreArApTotal(ArApAccountPayableDetailPageParam queryParams)
        {
            decimal Pretotal = 0, nPretotal = 0; int retInt;
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@OperatorID", SessionManager.EID);
                // nType is fixed at 2 here, the same value the data provider sends to Gp_Wldz323.
                dbParams.Add("@nType", 2);
                dbParams.Add("@StartDate", queryParams.StartDate);
                dbParams.Add("@bid", queryParams.BId);
                dbParams.Add("@showredword", queryParams.ShowRedWord);
                dbParams.Add("@sid", queryParams.Sid);
                dbParams.Add("@includePre", queryParams.Includepre);
                dbParams.Add("@cid", queryParams.Cid);
                dbParams.Add("@did", queryParams.Did);

                // @DtypeIsVisible is sent as 0, as in the other queries in this module.
                dbParams.Add("@DtypeIsVisible", 0);

                // Both are output parameters seeded with 0. Their values can only be read after
                // the procedure has run, so the reads below must follow Execute.
                dbParams.Add("@pretotal", Pretotal, DbType.Decimal, ParameterDirection.Output);
                dbParams.Add("@npretotal", nPretotal, DbType.Decimal, ParameterDirection.Output);
                retInt = dbContext.Execute("Gp_GetBeforeArOrApYsYf", dbParams, null, null, CommandType.StoredProcedure);
                Pretotal = dbParams.Get<decimal>("@pretotal");
                nPretotal = dbParams.Get<decimal>("@npretotal");

                // Callers read the result by position, so the order of return value, pretotal and
                // npretotal must stay as is.
                return new object[] { retInt, Pretotal, nPretotal };
            }

        }
	}
}
