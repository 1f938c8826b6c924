/*
 * Feeds the subcontract material opening tree. IniSubcontractMaterialPageParam holds the filter
 * values and captures the session's employee ID when it is constructed. SetQueryParams copies
 * eight of its fields into queryParams. Query sends fourteen values from queryParams to the stored
 * procedure Gp_IniSubcontractMaterial and returns the rows as a DataTable. UseMemorySort is
 * switched on, and qty, total and floatqty are registered as summary columns.
 */
using System;
using System.Data;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using Galbenia.Web.Script;
using JalviTec.ORM;
using System.Data.SqlClient;
using Galbenia;
using Galbenia.Web;
using TelriDor;
using Galbenia.Web.Extensions;
using TelriDor.Web.Core.DataProviderQuery;
namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniSubcontractMaterial.Tree
{
    /// <summary>
    /// 表示 投入品期初树 的数据源
    /// </summary>
    [Serializable]
    public class IniSubcontractMaterialDataProvider : MemoryDataProviderBase<IniSubcontractMaterialPageParam>
    {
        /// <summary>
        /// 表示 分页参数
        /// </summary>
        /// <param name="argument"></param>
        public IniSubcontractMaterialDataProvider(IniSubcontractMaterialPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            // UseMemorySort is set on every instance, whatever value IfLine holds.
            UseMemorySort = true;
            // IsFirstSkipQuery is cleared only when IfLine is 1. For any other value, such as 0,
            // it keeps whatever the base constructor set.
            if (argument.IfLine == 1)//判断是否显示统计线
            {
                IsFirstSkipQuery = false;
            }
        }

        public override void SetQueryParams(IniSubcontractMaterialPageParam argument)
        {
            queryParams.BID = argument.BID;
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
            //调用存储过程查询树表数据
            SqlDbParameters cmd = new SqlDbParameters();
            // OperatorId, IfLine and SID are ints and are passed as they are. Each string filter
            // goes through AsEmptyIfNull first.
            cmd.Add("@OperatorId", queryParams.OperatorId);
            // PID is a string here, unlike the integer PID in the serial and distribution
            // parameters.
            cmd.Add("@PID", queryParams.PID.AsEmptyIfNull());
            cmd.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            cmd.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            cmd.Add("@parid", queryParams.Parid.AsEmptyIfNull());
            cmd.Add("@BID", queryParams.BID.AsEmptyIfNull());//经手人编码   
            cmd.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            cmd.Add("@FullName", queryParams.PFullName.AsEmptyIfNull());
            cmd.Add("@pycode", queryParams.pycode.AsEmptyIfNull());
            cmd.Add("@EntryCode", queryParams.EntryCode.AsEmptyIfNull());//产品编号            
            cmd.Add("@Standard", queryParams.Standard.AsEmptyIfNull());//规格
            cmd.Add("@Type", queryParams.Type.AsEmptyIfNull());//型号
            // IfLine is sent to the procedure, and it also decides in the constructor whether
            // IsFirstSkipQuery is cleared.
            cmd.Add("@ifLine", queryParams.IfLine);//是否显示统计线
            cmd.Add("@SID", queryParams.SID);//部门

            DataTable dt = null;
            using (IDbContext db = DbContextFactory.Create())
            {
                // The fourth argument is 3600 here, where the serial and distribution providers
                // pass null.
                dt = db.QueryDataTable("Gp_IniSubcontractMaterial", cmd, null, 3600, CommandType.StoredProcedure);
            }
            return dt;
        }
        /// <summary>
        /// 汇总列加数量
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // qty, total and floatqty are the only columns this provider adds to the summary
            // collection.
            items.Add("qty");
            items.Add("total");
            items.Add("floatqty");
        }
    }
    /// <summary>
    /// 表示查询参数
    /// </summary>
    [Serializable]
    public class IniSubcontractMaterialPageParam : PageBaseParams
    {
        public IniSubcontractMaterialPageParam()
        {
            // The default is read from the session when the object is created. A parameter object
            // therefore carries that employee ID in its OperatorId property until the property is
            // set again.
            OperatorId = SessionManager.EID;
        }
        /// <summary>
        /// 操作人员
        /// </summary>
        public int OperatorId { get; set; }
        /// <summary>
        /// 表示 编号
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 表示类别编码
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 表示品牌
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 表示 父项类别
        /// </summary>
        public string Parid { get; set; }
        /// <summary>
        /// 表示经手人
        /// </summary>
        public string BID { get; set; }
        /// <summary>
        /// 表示经手人编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 表示业务员
        /// </summary>
        public string PFullName { get; set; }
        /// <summary>
        /// 表示部门
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 表示单据名称
        /// </summary>
        public string FromBillType { get; set; }
        /// <summary>
        /// 表示是否显示统计线
        /// </summary>
        public int IfLine { get; set; }
        /// <summary>
        /// 表示初始化批次号
        /// </summary>
        public string bsonnum { get; set; }
        /// <summary>
        /// 表示筛选条件
        /// </summary>
        public string conditions { get; set; }
        /// <summary>
        /// 表示 产品编号
        /// </summary>
        public string sptfullname { get; set; }
        /// <summary>
        /// 表示 快捷码
        /// </summary>
        public string pycode { get; set; }
        /// <summary>
        /// 表示 助记码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 表示 规格
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 表示 型号
        /// </summary>
        public string Type { get; set; }
    }
}
