/*
 * Builds the fixed-asset depreciation schedule for a posting period by running two raw SQL queries
 * through DbManger.Ado and merging their rows in memory. The first query reads Ac_Bas_Asset_Index
 * rows with isadd = 0 and LocalizationMethod other than 3. It joins per-asset subqueries for
 * earlier depreciation, decreases and current-period depreciation, plus one period-wide impairment
 * summary. The second query totals depreciation items with LocalizationMethod 3 that overlap the
 * period, and its totals replace the matching rows' current-year figures by asset id. Both queries
 * take the same two date parameters, resolved before either runs, and display names are filled in
 * last, only when the first query returned rows.
 */
using Ac.Business.Core.Bill;
using Ac.Business.Core.Extension;
using Ac.Core.Cache;
using Ac.IBusiness.Asset.Report;
using Ac.Model;
using Ac.Model.Asset;
using Ac.Model.Asset.Report;
using Ac.Model.QueryParams.Asset;
using Ac.Model.S3;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Business.TypeS.Asset.Report
{
    /// <summary>
    /// 固定资产折旧表清单
    /// </summary>
    public class DepreciationScheduleListService : IDepreciationScheduleListService
    {
        /// <summary>
        /// Builds the depreciation schedule for a period. Dates left empty fall back to the current
        /// bill period. Straight-line and workload figures come from the first query; assets with
        /// LocalizationMethod 3 get their period totals from a second query.
        /// </summary>
        public List<DepreciationScheduleListDto> GetList(DepreciationScheduleListQueryParams par)
        {
            // Subquery h totals each asset's depreciation records posted before the begin date;
            // for methods other than 3 it counts only the part above IniDepreciationTotal +
            // OpenDepreciationTotal, floored at 0. countdepreciationTotal adds that to
            // ini_openDepreciation, but ISNULL wraps the sum, so a null in either h column, or no
            // h row, adds 0. Example: initial 100, opening 20, island 0, posted no later than now,
            // h giving 30 and 50: ini_openDepreciation is 120 and countdepreciationTotal is 200.
            // The currentdecrease columns stay 0 unless subquery e found a decrease item for the
            // asset in the period.
            string sql = $@"
               SELECT a.ID,a.SID,a.UserCode,a.FullName,a.UserName,a.ClassId,a.Did,a.PostingDate,
                ( CASE WHEN a.depreciationtype = 5 THEN iniexpectworkload ELSE inicomputemonth END ) AS IniExpectWorkload,
                d.CurrentYearWorkload,
                a.originaltotal,a.iniimpairmentprovision,a.openoriginaltotal,a.openimpairmentprovision,a.originaltotal + a.openoriginaltotal AS countoriginaltotal,	a.iniimpairmentprovision + a.openimpairmentprovision AS counimpairmentprovision

                ,f.retirement_total,e.decrease_total
				/*本期减少的原值 = 减值 + 清理 + 优化 */
				,( CASE WHEN ISNULL(e.decrease_total,0) = 0 THEN 0 ELSE f.impairment_originaltotal+f.retirement_originaltotal+f.renewal_originaltotal END) AS currentdecrease_originaltotal
                ,( CASE WHEN ISNULL(e.decrease_total,0) = 0 THEN 0 ELSE f.impairment_provision+f.retirement_total+f.renewal_total END) AS currentdecrease_counimpairmentprovision
				/*期初数 + 本期增加 */
                ,( CASE WHEN a.island = 1 THEN inidepreciationtotal   WHEN a.PostingDate > getdate() THEN 0 ELSE inidepreciationtotal +  opendepreciationtotal END )  AS ini_openDepreciation
				/*期末数 = 期初数 + 本期增加 + 优化 - 减值 - 清理 */	
				,( CASE WHEN a.island = 1 THEN inidepreciationtotal  WHEN a.PostingDate > getdate() THEN 0 ELSE inidepreciationtotal +  opendepreciationtotal END ) +
                 ISNULL(h.Depreciation + h.ImpairmentProvision ,0)  	as 	countdepreciationTotal
                 FROM
                    Ac_Bas_Asset_Index a
                left join 
                 (
					/*期初=0*/
					select 
					sum
						(case when 
						asid in 
				        (select asid from Ac_Bill_Asset_Impairment_Provision where decreaseclassid in (5,6) and postingdate<=@EndPostingDate and postingdate>=@BeginPostingDate) 
					    then DepreciationTotal else  0 end ) as impairment_provision /*本期减值值*/
					,sum(case when 
						asid in 
				        (select asid from Ac_Bill_Asset_Impairment_Provision where decreaseclassid in (5,6) and postingdate<=@EndPostingDate and postingdate>=@BeginPostingDate) 
					    then OriginalTotal else  0 end ) as impairment_originaltotal/*本期减值的原值*/
                     ,sum(case when 
						asid  in 
				        ( select asid from Ac_Bill_Asset_Impairment_Provision where decreaseclassid in (2,3,4,7) and postingdate<=@EndPostingDate and postingdate>=@BeginPostingDate  
				        ) then DepreciationTotal else  0 end ) as retirement_total	/*本期清理值*/
					,sum(case when 
						asid  in 
				        ( select asid from Ac_Bill_Asset_Impairment_Provision where decreaseclassid in (2,3,4,7) and postingdate<=@EndPostingDate and postingdate>=@BeginPostingDate  
				        ) then OriginalTotal else  0 end ) as retirement_originaltotal/*本期清理的原值*/
					,sum(case when 
						asid not in  (select asid from Ac_Bill_Asset_Impairment_Provision where postingdate<=@EndPostingDate and postingdate>=@BeginPostingDate) 
					    then DepreciationTotal else  0 end ) as renewal_total   /*本期优化的值*/
					,sum(case when 
						asid not in  (select asid from Ac_Bill_Asset_Impairment_Provision where postingdate<=@EndPostingDate and postingdate>=@BeginPostingDate) 
					    then OriginalTotal else  0 end ) as renewal_originaltotal /*本期优化的原值*/
					from Ac_Bill_Asset_Impairment_Provision 
					where postingdate<=@EndPostingDate and postingdate>=@BeginPostingDate
				 ) as f on 1=1
                LEFT JOIN 
                        (
							/*如果是固定 本期增加 = OriginalTotal 否则 OriginalTotal - IniDepreciationTotal - OpenDepreciationTotal*/
                            SELECT asid,
							sum ( case when LocalizationMethod = 3 then Depreciation else CASE WHEN Depreciation - IniDepreciationTotal - OpenDepreciationTotal > 0 THEN Depreciation - IniDepreciationTotal - OpenDepreciationTotal  ELSE 0 END END ) AS Depreciation,
                            sum ( case when LocalizationMethod = 3 then OriginalTotal else CASE WHEN OriginalTotal - IniDepreciationTotal - OpenDepreciationTotal > 0 THEN OriginalTotal - IniDepreciationTotal - OpenDepreciationTotal  ELSE 0 END END) AS ImpairmentProvision 
                            FROM Ac_Bill_Asset_Provision_Depreciation 
                            WHERE PostingDate < @BeginPostingDate
                            GROUP BY asid 
                            ) AS h ON a.id = h.asid
                LEFT JOIN (
                            SELECT asid, SUM ( case when LocalizationMethod = 3 then originaltotal else depreciationtotal end)  AS decrease_total FROM Ac_Bill_Asset_Decrease_Item 
                            WHERE
                            ChangeDate BETWEEN @BeginPostingDate 
                            AND @EndPostingDate 
                            GROUP BY
                            asid 
                            ) AS e ON a.id = e.asid
                LEFT JOIN (
                        /*定制 = 不满整月 + 满整月  ，特殊 = 不满整月 - 计提减少*/
                            SELECT
                            asid,
                            SUM (CASE WHEN z.LocalizationMethod = 5  AND c.CurrentYearWorkload > 0  THEN python_round(z.Workload * ( python_round( python_round( z.depreciationtotal / z.Workload, 3 ) * c.CurrentYearWorkload, 3 ))/(z.depreciationtotal*   DATEDIFF (day, z.beginpostingdate, z.endpostingdate)/100),2)  
                                     WHEN c.CurrentYearWorkload > 0 THEN python_round( z.depreciationtotal / z.usagemonth * z.days / z.daysofyear, 2 )  
                                END
                                +
                                CASE WHEN MONTH( z.beginpostingdate )=2 and POWER(YEAR(z.BeginPostingDate)-2000,2)*125/32 = cast( POWER(YEAR(z.BeginPostingDate)-2000,2)*125/32 as int) and DAY(z.beginpostingdate) + z.days = 29 THEN 0 else  z.depreciationtotal / z.usagemonth * DAY( z.endpostingdate ) END
                                -
                                CASE WHEN z.LocalizationMethod = 5 THEN python_round(z.Workload * ( python_round( python_round( z.depreciationtotal / z.Workload, 3 ) * z.IniExpectWorkload, 3 ))/(z.depreciationtotal*  (DATEDIFF (day, z.IniBeginPostingDate, z.IniEndPostingDate) + 1)/100),2)  ELSE z.IniDepreciationTotal END
                                + 
                                CASE WHEN z.LocalizationMethod = 5 THEN python_round(z.Workload * ( python_round( python_round( z.depreciationtotal / z.Workload, 3 ) * z.OpenExpectWorkload, 3 ))/(z.depreciationtotal*  (DATEDIFF (day, z.OpenBeginPostingDate, z.OpenEndPostingDate) + 1)/100),2) ELSE z.OpenDepreciationTotal END
								+ 
                                CASE WHEN z.LocalizationMethod = 5 THEN z.OpenReduceExpectWorkload / z.Workload * z.OpenDepreciationTotal ELSE z.OpenReduceDepreciationTotal END
						    	) 
								as CurrentYearDepreciationTotal,
                            SUM ( CASE WHEN z.LocalizationMethod = 5 AND c.CurrentYearWorkload > 0 THEN python_round( python_round( z.depreciationtotal / z.Workload, 3 ) * c.CurrentYearWorkload, 3 ) 
                                    WHEN c.CurrentYearWorkload > 0 THEN ROUND( z.UsageMonth * z.days / z.daysofyear, 1 ) 
                                END ) AS CurrentYearWorkload 
                        FROM
                            (
								SELECT
								asid,
								ChangeDate,
								SUM ( CAST ( DATEDIFF ( day, beginpostingdate, endpostingdate ) AS MONEY ) ) AS days
								FROM
								Ac_Bill_Asset_Provision_Depreciation_Item
								WHERE
								isclose = 0 
								AND ChangeDate BETWEEN @BeginPostingDate 
								AND @EndPostingDate 
								GROUP BY asid,
								ChangeDate
                            ) AS c
                        INNER JOIN Ac_Bill_Asset_Provision_Depreciation AS z ON 
						c.AsId = z.AsId 
						and c.ChangeDate = z.ChangeDate 
                        and z.LocalizationMethod !=3

                        WHERE
                        z.IsClose = 0 
                        and c.ChangeDate <= @EndPostingDate AND c.ChangeDate >= @BeginPostingDate
                        GROUP BY
                        c.asid 

                        ) AS d ON a.id = d.asid where isadd = 0 and a.LocalizationMethod != 3";


            // Gives the default period bounds when the caller leaves either date null.
            var billPeriod = PeriodService.GetPostingDateByBillVersion((int)BillBusinessType.DepreciationScheduleListService);

            // period is read from the cache under the same business type as billPeriod; the query
            // dates below are taken from billPeriod and the caller only.
            var period = CachePeriod.GetData((int)BillBusinessType.DepreciationScheduleListService);

            // Each bound falls back separately, so a caller may fix one end and default the other.
            var beginDate = par.BeginPostingDate ?? billPeriod.FBeginDate;

            // Both bounds are formatted the same way for both queries. The e and c subqueries and
            // sql1 treat them as inclusive, while subquery h takes only records posted strictly
            // before the begin date. In subquery d only unclosed items whose ChangeDate lies in
            // the period count, and their days are begin-to-end spans without the extra 1 that
            // sql1 adds.
            var EndDate = par.EndPostingDate ?? billPeriod.FEndDate;

            // The f subquery is joined on 1=1, so its period-wide impairment, retirement and
            // renewal sums repeat on every row rather than being per asset. In the d subquery,
            // DAY(beginpostingdate) + days = 29 in February zeroes the full-month term.
            var list = DbManger.Ado.SqlQuery<DepreciationScheduleListDto>(sql, new { BeginPostingDate = beginDate.Format(), EndPostingDate = EndDate.Format() });

            // With no rows, the method returns before the second query and the name lookups, so an
            // empty result costs one database round trip.
            if (!list.Any())
            {
                // The empty list from the query is returned as it is, not null.
                return list;
            }

            // Evaluated lazily; only the ids of rows already returned matter for the merge below.
            var asIdArrray = list.Select(p => p.Id);


            /*计量折旧*/

            string sql1 = $@"


                            SELECT
                            asid AS Id,
                            python_round(SUM(CASE WHEN a.beginpostingdate BETWEEN @BeginPostingDate and @EndPostingDate THEN DAY(a.EndPostingDate)*a.Depreciation/ DAY ( EOMONTH ( CAST ( a.endpostingdate AS DATE ), 0 )) 
                                            ELSE days*a.depreciation/DAY ( EOMONTH ( CAST ( endpostingdate AS DATE ), 0 )) 
                              END ),2) as CurrentYearDepreciationTotal

                            FROM
                            (
                                SELECT
                                asid,beginpostingdate,endpostingdate,
                                SUM (cast( datediff(day,convert(datetime,beginpostingdate),convert(datetime,endpostingdate)) as money )+ 1) AS days
                                FROM
                                Ac_Bill_Asset_Provision_Depreciation_Item
                                WHERE 1=1
                                AND LocalizationMethod =3
								AND (
									beginpostingdate between @BeginPostingDate and @EndPostingDate
									or endpostingdate between @BeginPostingDate and @EndPostingDate
									or @BeginPostingDate between beginpostingdate and endpostingdate
									)
                                GROUP BY asid,beginpostingdate,endpostingdate
                            ) AS c
                            INNER JOIN Ac_Bill_Asset_Provision_Depreciation AS a  ON a.AsId = c.AsId and a.beginpostingdate=c.beginpostingdate and a.endpostingdate = c.endpostingdate	
                            GROUP BY c.asid";

            // ToDictionary would throw on a duplicate Id, but GROUP BY asid gives one row per
            // asset.
            var sumDic = DbManger.Ado.SqlQuery<DepreciationScheduleListDto>(sql1, new { BeginPostingDate = beginDate.Format(), EndPostingDate = EndDate.Format() }).ToDictionary(p => p.Id, p => p);

            // sumDic comes from sql1, which adds up each overlapping item per asset as a share of
            // its Depreciation over the days of its end month: DAY(end) days when the item begins
            // inside the period, otherwise its own day count, end minus begin plus one. Example:
            // Depreciation 310, ending on day 10 of a 31-day month and beginning inside the
            // period, gives 10 * 310 / 31 = 100; the asset total is rounded to 2 places.
            list.ForEach(x =>
            {
                // Overwrites the first query's current-year workload and depreciation only for
                // assets the second query returned; others keep their values.
                if (sumDic.ContainsKey(x.Id))
                {
                    // sql1 selects only Id and CurrentYearDepreciationTotal, so the workload
                    // copied here is whatever the mapped DTO holds for a column the result does
                    // not contain.
                    x.CurrentYearWorkload = sumDic[x.Id].CurrentYearWorkload;

                    // Replaces the figure from subquery d, which left out LocalizationMethod 3
                    // records through its z.LocalizationMethod != 3 join condition.
                    x.CurrentYearDepreciationTotal = sumDic[x.Id].CurrentYearDepreciationTotal;
                }
            });


            #region 显示全称
            // Name lookups run after the merge and only over the returned rows; each call pairs an
            // id property with the full-name property to fill for one BasType.
            list.SetFullName(p => p.Did, p => p.DFullName, BasType.Dtype);

            list.SetFullName(p => p.ClassId, p => p.ClassFullName, BasType.AssetClass);

            list.SetFullName(p => p.ChangeTypeId, p => p.ChangeTypeFullName, BasType.AssetChangeType);

            list.SetFullName(p => p.StateId, p => p.StateFullName, BasType.AssetState);
            #endregion


            // The main query has no ORDER BY, so the rows come back in whatever order the database
            // produced them.
            return list;

        }
    }
}
