/*
 * Loads the rows for a data-transfer pager from the Web_MoveDataSource stored procedure, using the
 * session EID and the DTO held by the base class, then adds a status suffix to each row's
 * fullname. SetQueryParams copies new filter values onto that stored DTO, and Query reads them on
 * its next run.
 */
using TelriDor.DbConnection;
using System.Web;
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BasicConfigModules.Base.DataTransfer.Dtos;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.DataTransfer
{
    [Serializable]
    public class DataTransferPagerDataSourceProvider : MemoryDataProviderBase<DataTransferSaveDto>
    {
        public DataTransferPagerDataSourceProvider(DataTransferSaveDto queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Only DbName, ParID, CodeName and t are copied onto the held parameters; other fields of
        /// the argument are not taken over.
        /// </summary>
        public override void SetQueryParams(DataTransferSaveDto argument)
        {
            queryParams.DbName = argument.DbName;
            queryParams.ParID = argument.ParID;
            queryParams.CodeName = argument.CodeName;
            queryParams.t = argument.t;
        }

        protected override DataTable Query()
        {
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@OperatorID", SessionManager.EID);
            p.Add("@DBName", queryParams.DbName);
            p.Add("@ParID", queryParams.ParID);
            p.Add("@CodeName", queryParams.CodeName.AsEmptyIfNull());
            DataTable ds;
            using (var context = this.DbContextFactory.Create())
            {
                ds = context.QueryDataTable("Web_MoveDataSource", p, commandType: CommandType.StoredProcedure);
            }

            // A null or empty result returns early, so t is parsed only when there are rows to
            // mark.
            if (ds == null || ds.Rows.Count == 0)
            {
                return ds;
            }

            // t decides whether the stop-purchasing marker applies, and only the value 1 turns it
            // on; a non-numeric t makes int.Parse throw.
            int t = int.Parse(queryParams.t);
            int count = ds.Rows.Count;

            for (int i = 0; i < count; i++)
            {
                // A deleted row gets only the disabled marker, because the stopbuy check sits in
                // the else branch, so the two suffixes never stack. Both columns are cast straight
                // to Boolean and so must hold non-null bit values.
                if ((Boolean)ds.Rows[i]["deleted"])
                {
                    ds.Rows[i]["fullname"] = ds.Rows[i]["fullname"].ToString() + "【已停用】";
                }
                else
                {
                    if (t == 1)
                    {
                        if ((Boolean)ds.Rows[i]["stopbuy"])
                        {
                            ds.Rows[i]["fullname"] = ds.Rows[i]["fullname"].ToString() + "【已停止采购】";
                        }

                    }

                }
            }

            return ds;
        }
    }
}
