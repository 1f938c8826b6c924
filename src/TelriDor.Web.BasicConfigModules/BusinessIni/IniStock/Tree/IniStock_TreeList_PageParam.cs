/*
 * Feeds a list grid from the stored procedure Gp_IniStock. The page parameter records the
 * session's operator when it is constructed. The provider's SetQueryParams copies a subset of the
 * page fields into queryParams. Query then sends fourteen parameters built from queryParams:
 * string fields go through AsEmptyIfNull, and the integers OperatorId, IfLine and SID go as they
 * are. Rows are sorted in memory, and qty, total and floatqty are registered as summary columns.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System.Data;
using JalviTec.ORM;
namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Tree
{
    [Serializable]
    public class IniStock_TreeList_PageParam : PageBaseParams
    {
        /// <summary>
        /// The operator id is captured at construction, so this object keeps that operator for as
        /// long as it is reused, even if the session changes later.
        /// </summary>
        public IniStock_TreeList_PageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }

        public string PID { get; set; }

        public string PCID { get; set; }

        public string BrandID { get; set; }

        public string Parid { get; set; }

        public string KID { get; set; }

        public string UserCode { get; set; }

        public string PFullName { get; set; }
        public int SID { get; set; }

        public string FromBillType { get; set; }

        public int IfLine { get; set; }

        //扩展字段
        public string ksonnum { get; set; }

        /// <summary>
        /// 条件参数, 将页面中的高级查询条件以&{key} :{value}的字符串传入进来,在js中，使用grid.extend.conditions("键1","值1","键2","值2",...)方法来生成
        /// </summary>
        public string conditions { get; set; }

        public string sptfullname { get; set; }
        public string pycode { get; set; }
        public string EntryCode { get; set; }

        public string Standard { get; set; }

        public string Type { get; set; }

    }
    [Serializable]
    public class IniStock_TreeList_DataProvider : MemoryDataProviderBase<IniStock_TreeList_PageParam>
    {
        public IniStock_TreeList_DataProvider(IniStock_TreeList_PageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {

            UseMemorySort = true;
            // Only an IfLine of exactly 1 clears IsFirstSkipQuery. Any other value, including the
            // default 0, leaves the base class's setting unchanged.
            if (argument.IfLine == 1)
            {
                this.IsFirstSkipQuery = false;
            }
        }

        public override void SetQueryParams(IniStock_TreeList_PageParam argument)
        {
            queryParams.KID = argument.KID;
            queryParams.PID = argument.PID;
            queryParams.UserCode = argument.UserCode;
            queryParams.PFullName = argument.PFullName;
            queryParams.SID = argument.SID;
            queryParams.FromBillType = argument.FromBillType;
            queryParams.IfLine = argument.IfLine;
            queryParams.Parid = argument.Parid;
        }


        protected override DataTable Query()
        {
            var param = new SqlDbParameters();
            param.Add("@OperatorId", queryParams.OperatorId);
            param.Add("@PID", queryParams.PID.AsEmptyIfNull());
            param.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            param.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            param.Add("@parid", queryParams.Parid.AsEmptyIfNull());
            param.Add("@KID", queryParams.KID.AsEmptyIfNull());
            param.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            // The page field PFullName is sent to the procedure under the parameter name
            // @FullName.
            param.Add("@FullName", queryParams.PFullName.AsEmptyIfNull());
            param.Add("@pycode", queryParams.pycode.AsEmptyIfNull());
            param.Add("@EntryCode", queryParams.EntryCode.AsEmptyIfNull());
            param.Add("@Standard", queryParams.Standard.AsEmptyIfNull());
            param.Add("@Type", queryParams.Type.AsEmptyIfNull());
            param.Add("@ifLine", queryParams.IfLine);
            // SID is an int, so it needs no null handling. When the page never sets it, the
            // default 0 is what reaches the procedure.
            param.Add("@SID", queryParams.SID);

            DataTable data = null;

            using (var context = DbContextFactory.Create())
            {
                // The call is positional: the procedure name, the parameters, null, 3600 and the
                // command type.
                data = context
                    .QueryDataTable("Gp_IniStock",
                    param,
                    null,
                    3600,
                    CommandType.StoredProcedure);

            }


            return data;
        }

        /// <summary>
        /// Registers the result columns qty, total and floatqty as the summary items for the
        /// returned table.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("total");
            items.Add("floatqty");
        }


    }
}
