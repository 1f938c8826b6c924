/*
 * Builds a list of price-table rows by running one of two stored procedures and turning each
 * result row into a HashObject. GetData hands its parameters to GetGenerateData, which picks the
 * Stype query or the product query from Generatetype. Both branches open their own database
 * context from the IoC-resolved factory, bind the request fields as SqlDbParameters, read a
 * DataTable and copy its rows through ConvertHashFromRow. Rows whose deleted column is true are
 * dropped, and a null or empty result yields an empty list rather than null. The class has no
 * fields, so calls share no state.
 */
using System;
using System.Data;

using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.UI;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.DataValidate;
using TelriDor.Web.FrameWorks;
using TelriDor.Repository;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Core.GalbeniaImplementaction;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules;
using TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.PageRefrences;
using TelriDor.Web.Models;
using TelriDor.Web.BasicConfigModules.Base.Stype.PageActions;

namespace TelriDor.Web.BasicConfigModules.Base.StypePriceInfo
{
    public class PriceTableUtils
    {
        /// <summary>
        /// This public entry point adds nothing to GetGenerateData, so both produce the same list
        /// for the same parameters.
        /// </summary>
        public IHashObjectList GetData(ProductPriceUpdateForBillPageParams queryParams)
        {
            return GetGenerateData(queryParams);
        }

        /// <summary>
        /// 生成单价表数据
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        IHashObjectList GetGenerateData(ProductPriceUpdateForBillPageParams queryParams)
        {
            // C# string equality is ordinal and case-sensitive, so only the exact value "stype"
            // takes this branch. "Stype", null or any other value falls through to the product
            // query.
            if (queryParams.Generatetype == "stype")
            {
                return GetGenerateDataForStype(queryParams);
            }
            return GetGenerateDataForPtype(queryParams);
        }

        /// <summary>
        /// 生成单价表数据
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        IHashObjectList GetGenerateDataForPtype(ProductPriceUpdateForBillPageParams queryParam)
        {
            // The context is created for each call and disposed when the using block exits, which
            // happens after the list has been filled from the DataTable.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObjectList hashObjList = new HashObjectList();
                SqlDbParameters p = new SqlDbParameters();
                // The operator here is the session EID, whereas the Stype branch takes OperatorId
                // from the request parameters.
                p.Add("@OperatorID", SessionManager.EID);
                p.Add("@pid", queryParam.Pid);
                p.Add("@usercode", queryParam.UserCode);
                p.Add("@fullname", queryParam.FullName);
                p.Add("@entrycode", queryParam.EntryCode);
                p.Add("@standard", queryParam.Standard);
                p.Add("@type", queryParam.Type);
                p.Add("@area", queryParam.Area);
                p.Add("@unit", queryParam.Unit);
                p.Add("@SortFild", queryParam.Sortfield);
                p.Add("@SortType", queryParam.SortType);
                p.Add("@ShowStop", queryParam.ShowStop);
                p.Add("@priceType", queryParam.PriceType);
                p.Add("@MaxPrice", queryParam.MaxPrice);
                p.Add("@MinPrice", queryParam.MinPrice);
                DataTable dt = dbContext.QueryDataTable("QP_GP_PriceinfoForGenerate", p, null, null, CommandType.StoredProcedure);
                // A null or zero-row table skips the loop and returns the empty list created
                // above.
                if (dt != null && dt.Rows.Count != 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        var hashObj = ConvertHashFromRow(dr);
                        // Keeps only rows whose deleted flag reads false. For example, three rows
                        // flagged false, true, false give a list of two.
                        if (hashObj.GetValue<bool>("deleted") == false)
                        {
                            hashObjList.Add(hashObj);
                        }
                    }
                }
                return hashObjList;
            }
        }
        /// <summary>
        /// Copies every column of the row into a new HashObject keyed by column name, so the keys
        /// match the procedure's result columns. Database nulls arrive as DBNull.Value, not null.
        /// </summary>
        public static IHashObject ConvertHashFromRow(DataRow dr)
        {
            IHashObject hashObj = new HashObject();
            foreach (DataColumn dc in dr.Table.Columns)
            {
                hashObj[dc.ColumnName] = dr[dc.ColumnName];
            }

            return hashObj;
        }


        /// <summary>
        /// 生成单价表数据
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        IHashObjectList GetGenerateDataForStype(ProductPriceUpdateForBillPageParams queryParams)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@OperatorId", queryParams.OperatorId);
                p.Add("@Sid", queryParams.Sid);
                p.Add("@Pid", queryParams.Pid);
                p.Add("@UserCode", queryParams.UserCode);
                p.Add("@FullName", queryParams.FullName);
                p.Add("@IfUpdate", queryParams.IfUpdate);
                p.Add("@UpdateSQL", queryParams.UpdataSql);
                p.Add("@UpdateZeroSql", queryParams.UpdateZeroSql);
                p.Add("@displayzero", queryParams.Displayzero);

                // Runs the Stype procedure with the Sid, the update flag and the two update
                // strings from the request. Its rows are then filtered for deleted entries the
                // same way as in the product branch.
                DataTable dt = dbContext.QueryDataTable("Web_QueryStypePmInfoForGenerate", p, null, null, CommandType.StoredProcedure);
                IHashObjectList hashObjList = new HashObjectList();
                if (dt != null && dt.Rows.Count != 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        var hashObj = ConvertHashFromRow(dr);
                        if (hashObj.GetValue<bool>("deleted") == false)
                        {
                            hashObjList.Add(hashObj);
                        }

                    }
                }

                return hashObjList;
            }
        }
    }
}
