/*
 * Builds a join-query page that, for one bill, shows grids of its upstream and downstream bills.
 * Each controller's Initialize calls the stored procedure Web_SelectQueryBill_CheckUpAndDown for
 * related bills and groups their IDs by bill type into an up dictionary and a down dictionary.
 * From those it sets visibility, layout and refresh flags in Context and stores one
 * JoinBillQueryDataProvider per known bill type, along with JSON lists of the groups. Each
 * provider runs the stored procedure named in its JoinBillQueryPageParam when queried. The web
 * methods reload one grid later: GetOneGridData repeats the lookup, keeps the IDs of the clicked
 * type and direction, and passes them to GetDataSource.
 */
using System;
using System.Collections.Generic;
using System.Data; 
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.Forms.JoinBillQuery
{
    /// <summary>
    /// Report data source that loads one grid's rows by running the stored procedure held in its
    /// parameters; it is serializable and the controllers below keep instances of it in Context.
    /// </summary>
    [Serializable]
    public class JoinBillQueryDataProvider : ReportMemoryDataSource<JoinBillQueryPageParam>
    {
        /// <summary>
        /// Hands the parameters, together with their firstSkipQuery flag and
        /// ConnectionUtils.GetSessionConnectionString, to the base data source; the base class
        /// decides what the flag does.
        /// </summary>
        public JoinBillQueryDataProvider(JoinBillQueryPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.firstSkipQuery)
        { }

        protected override DataTable Query()
        {
            DataTable result = new DataTable();
            // With no IDs no database call is made and an empty table with no columns is returned,
            // so a grid with nothing linked stays empty.
            if (string.IsNullOrEmpty(queryParams.BillNumberID))
                return result;

            // The context is disposed when the block ends, whether the query returns or throws.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            { 
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@OperatorID", queryParams.OperatorID);
                parms.Add("@BillNumberID", queryParams.BillNumberID);
                parms.Add("@BillType", queryParams.BillType);
                result = db.QueryDataTable(queryParams.ExecSql, parms, null, null, CommandType.StoredProcedure);
            }
            return result;
        }

        /// <summary>
        /// A null argument is ignored, so the parameters from the constructor or an earlier call
        /// stay in force.
        /// </summary>
        public override void SetQueryParams(JoinBillQueryPageParam argument)
        {
            if (null == argument)
                return;
            this.queryParams = argument;
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }

        /// <summary>
        /// The report name is the bill type number as text; for example, 728 gives "728".
        /// </summary>
        public override string reportName()
        {
            return this.queryParams.BillType.ToString();
        }
    }

    /// <summary>
    /// Parameters for one join-query grid; they are serializable because they travel inside a data
    /// provider kept in page Context.
    /// </summary>
    [Serializable]
    public class JoinBillQueryPageParam : PageBaseParams
    {
        public int OperatorID { get; set; }

        /// <summary>
        /// 开单单据ID
        /// </summary>
        public string BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 执行单据联查调用的存储过程
        /// </summary>
        public string ExecSql { get; set; }

        /// <summary>
        /// 忽略第一次查询
        /// </summary>
        public bool firstSkipQuery { get; set; } = true; //默认从第0个网格开始查询，如联查生产质检单，只需显示自制生产质检退回单、完工验收单表格，则firstSkipQuery传true。
         
    }

    /// <summary>
    /// 两表联查
    /// </summary>
    public class SelfMadePQjoinBillQuery : ParamsPagerController<JoinBillQueryPageParam>
    {
        /// <summary>
        /// Bill types that GetDataSourceMain maps to grid data sources; rows of any other type
        /// still set flags and JSON entries but get no data source.
        /// </summary>
        private const int UpSelfMadeTaskBillType = 701;
        private const int UpDispatchBillType = 707;
        private const int DownSelfMadePQBillType = 728;

        /// <summary>
        /// 有上游单据生产任务的字典集合 key单据类型 value 上游单据ID集合
        /// </summary>
        Dictionary<int, string> upDic = new Dictionary<int, string>();
        /// <summary>
        /// 有下游单据生产质检的字典集合 key单据类型 value 下游单据ID集合
        /// </summary>
        Dictionary<int, string> downDic = new Dictionary<int, string>();

        /// <summary>
        /// The order matters: VisibleInit must set the false flags and null sources before
        /// GetUpDownBillType switches on the ones it finds, and GridHeight 220 is only a default
        /// that GetUpDownBillType may raise to 520.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.Context["BillNumberID"] = pageParams.BillNumberID;
            // The bill type goes into Context twice: as a string under BillType and as an int
            // under billtypeint.
            this.Context["BillType"] = this.pageParams.BillType.ToString();
            this.Context["billtypeint"] = this.pageParams.BillType;
            this.Context["GridHeight"] = 220;
            this.Context["GridWidth"] = 1100;


            VisibleInit();
            GetUpDownBillType();

            // Users with the sale-price permission get an empty string, and everyone else gets
            // "****" to show in place of prices.
            this.Context["ReportSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            this.Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;
            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // Allot money is hidden only when the setting is exactly "0"; any other value,
            // including empty, shows it.
            this.Context["ShowAllotMoney"] = UserConfigSetting.IfUsePAllotCostPrice == "0" ? false : true;
        }

        /// <summary>
        /// 根据单据类型获取加载路径
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 页面显示参数初始化
        /// </summary>
        private void VisibleInit()
        {
            // Each grid has a visibility flag whose key is "Up" or "Down" plus the bill name
            // returned by the lookup procedure. A flag only switches on when the procedure's
            // BillName matches the text here exactly, so every grid starts hidden and empty.
            this.Context["Up生产任务"] = false;
            this.Context["UpSelfMadeTaskDataSource"] = null;

            this.Context["Up派工单"] = false;
            this.Context["UpDispatchDataSource"] = null;

            this.Context["Down生产质检单"] = false;
            this.Context["DownSelfMadePQDataSource"] = null;
             
        }

        /// <summary>
        /// 获取单据的上下游单据。
        /// 新增了“派工单-生产质检单”及“生产质检单-生产质检退回单”两种联查情况，如果同类型单据有上游，则上游单据的下游单据都要显示出来，同理，同类型单据如果有下游，则下游单据的上游单据也要显示出来。
        /// </summary>
        public void GetUpDownBillType()
        {
            // Fills upDic and downDic from the lookup procedure. Their counts then decide the
            // block, height and refresh-button flags, and their contents become the uplist and
            // downlist JSON.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@BillNumberID", pageParams.BillNumberID);
                parms.Add("@BillType", pageParams.BillType);

                //通过存储过程获取上下游单据存储过程：Web_SelectQueryBill_CheckUpAndDown
                DataTable dt = db.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", parms, null, null, CommandType.StoredProcedure);

                //然后循环判读：如果该单据上游单据集合中有此单据，则向上游集合里追加单据ID，如果没有，则新增一个单据类型及搜索ID的集合

                foreach (DataRow dr in dt.AsEnumerable())
                {
                    // Field<int> and Field<long> need these columns to be non-null and of exactly
                    // these types; otherwise the cast throws and Initialize fails.
                    int billType = dr.Field<int>("BillType");
                    long billId = dr.Field<long>("BillNumberID");
                    int upOrdown = dr.Field<int>("UpOrDown");
                    string billName = dr.Field<string>("BillName");
                    // UpOrDown 0 marks an upstream bill, and any other value is treated as
                    // downstream.
                    if (upOrdown == 0)
                    {
                        // Any bill name becomes a Context key, including names that VisibleInit
                        // did not preset.
                        this.Context["Up" + billName] = true;
                        if (upDic.ContainsKey(billType))
                        {
                            // IDs of the same type are joined with commas; for example, rows (701,
                            // 15) and (701, 16) leave upDic[701] as "15,16", which is the list the
                            // detail procedure receives.
                            upDic[billType] = upDic[billType] + (",") + billId;
                        }
                        else
                        {
                            upDic.Add(billType, billId.ToString());
                        }
                    }
                    else
                    {
                        this.Context["Down" + billName] = true;
                        if (downDic.ContainsKey(billType))
                        {
                            downDic[billType] = downDic[billType] + (",") + billId;
                        }
                        else
                        {
                            downDic.Add(billType, billId.ToString());
                        }
                    }
                }

                if (upDic.Count > 0)
                {
                    this.Context["ShowUpBlock"] = true;
                    // The array index i becomes fristNumber, so only the first type enumerated
                    // gets firstSkipQuery false; with types 701 and 707, 701 at index 0 is cleared
                    // while 707 keeps the default true.
                    var dicArray = upDic.ToArray();  //将字典转化为数组
                    for (int i = 0; i < dicArray.Length; i++)
                    {
                        int sqlrowindex = dicArray[i].Key;
                        String sqlwhere = dicArray[i].Value;
                        GetDataSourceMain(sqlwhere, sqlrowindex, i);

                    }
                }
                else
                {
                    this.Context["ShowUpBlock"] = false;

                }

                if (downDic.Count > 0)
                {
                    this.Context["ShowDownBlock"] = true;
                    var dicArray = downDic.ToArray();  //将字典转化为数组
                    // The index restarts at 0 here, so the first downstream type is also built
                    // with firstSkipQuery false.
                    for (int i = 0; i < dicArray.Length; i++)
                    {
                        int sqlrowindex = dicArray[i].Key;
                        String sqlwhere = dicArray[i].Value;
                        GetDataSourceMain(sqlwhere, sqlrowindex, i);

                    }
                }
                else
                {
                    this.Context["ShowDownBlock"] = false;
                }

                //如果上下游显示一个，则网格高度为520；如果上下游都显示，则网格高度为220；
                if (downDic.Count == 0 || upDic.Count == 0)
                {
                    // The grid gets the taller height only when one side is empty; with both sides
                    // present it keeps the 220 set in Initialize.
                    this.Context["GridHeight"] = 520;
                }

                //没有上游单据或者上下游都有单据时的刷新按钮判断。
                if (upDic.Count == 0 || (upDic.Count > 0 && downDic.Count > 0))
                {
                    // ShowDownUpFreshButton is true only when there are upstream bills and no
                    // downstream ones.
                    this.Context["ShowDownUpFreshButton"] = false;
                }
                else
                {
                    this.Context["ShowDownUpFreshButton"] = true;
                }



                //先处理上游区域的刷新按钮。只有上游有单据，下游没有时才显示。
                if (upDic.Count > 0 && downDic.Count == 0)
                {
                    // ShowUpFreshButton is always the opposite of ShowDownUpFreshButton: false
                    // only when there are upstream bills but no downstream ones.
                    this.Context["ShowUpFreshButton"] = false;
                }
                else
                {
                    this.Context["ShowUpFreshButton"] = true;
                }

                //处理上游
                string upjsonstr = "[";
                foreach (var up in upDic)
                {
                    // Builds the JSON by hand, with the IDs as a quoted comma list; for example,
                    // {701: "15,16"} gives [{"billtype":701,"billnumberid":"15,16"}].
                    upjsonstr += "{\"billtype\":" + up.Key + ",\"billnumberid\":\"" + up.Value + "\"},";
                }
                // TrimEnd drops the last entry's trailing comma; with an empty dictionary only "["
                // remains, so the result is "[]".
                this.Context["uplist"] = upjsonstr.TrimEnd(',') + "]";
                //处理下游
                string downjsonstr = "[";
                foreach (var down in downDic)
                {
                    downjsonstr += "{\"billtype\":" + down.Key + ",\"billnumberid\":\"" + down.Value + "\"},";
                }
                this.Context["downlist"] = downjsonstr.TrimEnd(',') + "]";

            }
        }

        /// <summary>
        /// 获取表格数据
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="fristNumber">序号，0表示首个</param>
        public void GetDataSourceMain(string billnumberid, int billtype, int fristNumber)
        {
            // Only builds a provider for the grid's Context slot; nothing is queried at this
            // point.
            JoinBillQueryPageParam join = new JoinBillQueryPageParam();
            join.BillType = billtype;
            join.BillNumberID = billnumberid;
            join.OperatorID = SessionManager.EID;
            join.ExecSql = "Web_SelectPcJoinQueryBill";
            // Only index 0 clears firstSkipQuery; every later type keeps the default true from the
            // property initializer.
            if (fristNumber == 0)  //0表示是first模式
                join.firstSkipQuery = false;

            // Types not listed fall to default and get no data source, which leaves the null set
            // by VisibleInit.
            switch (billtype)
            {
                case UpSelfMadeTaskBillType://生产任务
                    this.Context["UpSelfMadeTaskDataSource"] = new JoinBillQueryDataProvider(join);
                    break;
                case UpDispatchBillType://派工单
                    this.Context["UpDispatchDataSource"] = new JoinBillQueryDataProvider(join);
                    break;
                case DownSelfMadePQBillType://生产质检
                    this.Context["DownSelfMadePQDataSource"] = new JoinBillQueryDataProvider(join);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取数据集
        /// </summary>
        [WebMethod]
        public DataTable GetDataSource(string BillNumberID, int BillType)
        {
            // Unlike the providers built during Initialize, this one always has firstSkipQuery
            // false, and its rows come from the base GetQuery.
            JoinBillQueryPageParam join = new JoinBillQueryPageParam();
            join.BillNumberID = BillNumberID;
            join.BillType = BillType;
            join.firstSkipQuery = false;
            join.OperatorID = SessionManager.EID;
            join.ExecSql = "Web_SelectPcJoinQueryBill";
            JoinBillQueryDataProvider datasource = new JoinBillQueryDataProvider(join);
            return datasource.GetQuery();
        }

        /// <summary>
        /// 只获取某个单据对应下表格的数据
        /// </summary>
        [WebMethod]
        public DataTable GetOneGridData(SelectQueryBillPageParam parentBillInfo, int queryBillType, bool isUpOrDown)
        {
            // Repeats the same up/down lookup as Initialize for the parent bill, so the ID list
            // for one grid is rebuilt from current data.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@BillNumberID", parentBillInfo.BillNumberID);
                parms.Add("@BillType", parentBillInfo.BillType);
                //通过存储过程获取上下游单据存储过程：Web_SelectQueryBill_CheckUpAndDown
                DataTable dt = db.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", parms, null, null, CommandType.StoredProcedure);

                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                int billType = 0;
                Int64 billId = 0;
                int upOrdown = 0;
                //然后循环判读：如果该单据上游单据集合中有此单据，则向上游集合里追加单据ID，如果没有，则新增一个单据类型及搜索ID的集合
                foreach (DataRow dr in dt.AsEnumerable())
                {
                    billType = dr.Field<int>("BillType");
                    // Rows of other bill types are skipped before their ID and direction are read.
                    if (queryBillType == billType)  //匹配上和点击的单据类型一致才处理
                    {
                        billId = dr.Field<long>("BillNumberID");
                        upOrdown = dr.Field<int>("UpOrDown");
                        // isUpOrDown true picks upstream rows (UpOrDown 0), and false picks
                        // downstream rows (UpOrDown 1). Any other UpOrDown value matches neither
                        // here, although GetUpDownBillType counts it as downstream.
                        if ((isUpOrDown && upOrdown == 0) || (isUpOrDown == false && upOrdown == 1))
                        {
                            // Each ID gets a leading comma; for example, 15 then 16 gives
                            // ",15,16".
                            sb.Append("," + billId);
                        }
                    }
                }

                if (sb.Length == 0)
                {
                    // If no bill matches, the method returns null rather than an empty table.
                    return null;
                }
                else
                {
                    // Strips the single leading comma, so ",15,16" becomes "15,16", and loads that
                    // list through the same procedure the grids use.
                    return GetDataSource(sb.ToString().TrimStart(','), queryBillType);
                }
            }
        }
    }


    /// <summary>
    /// 两表联查
    /// </summary>
    public class SelfMadeQcJoinBillQuery : ParamsPagerController<JoinBillQueryPageParam>
    {
        /// <summary>
        /// The bill types this page maps to grids: one upstream type and two downstream types, each
        /// with its own data source key.
        /// </summary>
        private const int UpSelfMadePQBillType = 727;
        private const int DownSelfMadeReceiveBillType = 705;
        private const int DownSelfMadeQCRejectBillType = 729;

        /// <summary>
        /// 有上游单据生产任务的字典集合 key单据类型 value 上游单据ID集合
        /// </summary>
        Dictionary<int, string> upDic = new Dictionary<int, string>();
        /// <summary>
        /// 有下游单据生产质检的字典集合 key单据类型 value 下游单据ID集合
        /// </summary>
        Dictionary<int, string> downDic = new Dictionary<int, string>();

        /// <summary>
        /// Follows the same setup order as the other controller but sets no sale-price mask.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.Context["BillNumberID"] = pageParams.BillNumberID;
            this.Context["BillType"] = this.pageParams.BillType.ToString();
            this.Context["billtypeint"] = this.pageParams.BillType;
            this.Context["GridHeight"] = 220;
            this.Context["GridWidth"] = 1100;


            VisibleInit();
            GetUpDownBillType();

            this.Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;
            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            this.Context["ShowAllotMoney"] = UserConfigSetting.IfUsePAllotCostPrice == "0" ? false : true;
        }

        /// <summary>
        /// 根据单据类型获取加载路径
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 页面显示参数初始化
        /// </summary>
        private void VisibleInit()
        {
            // Sets default flags and empty sources for this page's three grids; GetUpDownBillType
            // switches on only those whose "Up" or "Down" key plus bill name matches.
            this.Context["Up生产质检单"] = false;
            this.Context["UpSelfMadePQDataSource"] = null;

            this.Context["Down完工验收单"] = false;
            this.Context["DownSelfMadeReceiveDataSource"] = null;

            this.Context["Down生产质检退回单"] = false;
            this.Context["DownSelfMadeQCRejectDataSource"] = null;
        }

        /// <summary>
        /// 获取单据的上下游单据。
        /// 新增了“派工单-生产质检单”及“生产质检单-生产质检退回单”两种联查情况，如果同类型单据有上游，则上游单据的下游单据都要显示出来，同理，同类型单据如果有下游，则下游单据的上游单据也要显示出来。
        /// </summary>
        public void GetUpDownBillType()
        {
            // Does the same grouping and produces the same flags and JSON as
            // SelfMadePQjoinBillQuery; only the data sources built by GetDataSourceMain differ.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@BillNumberID", pageParams.BillNumberID);
                parms.Add("@BillType", pageParams.BillType);

                //通过存储过程获取上下游单据存储过程：Web_SelectQueryBill_CheckUpAndDown
                DataTable dt = db.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", parms, null, null, CommandType.StoredProcedure);

                //然后循环判读：如果该单据上游单据集合中有此单据，则向上游集合里追加单据ID，如果没有，则新增一个单据类型及搜索ID的集合

                foreach (DataRow dr in dt.AsEnumerable())
                {
                    int billType = dr.Field<int>("BillType");
                    long billId = dr.Field<long>("BillNumberID");
                    int upOrdown = dr.Field<int>("UpOrDown");
                    string billName = dr.Field<string>("BillName");
                    // UpOrDown 0 sends the row to upDic, and every other value sends it to
                    // downDic.
                    if (upOrdown == 0)
                    {
                        this.Context["Up" + billName] = true;
                        if (upDic.ContainsKey(billType))
                        {
                            // For example, rows (727, 30) and (727, 31) leave upDic[727] as
                            // "30,31".
                            upDic[billType] = upDic[billType] + (",") + billId;
                        }
                        else
                        {
                            upDic.Add(billType, billId.ToString());
                        }
                    }
                    else
                    {
                        this.Context["Down" + billName] = true;
                        if (downDic.ContainsKey(billType))
                        {
                            downDic[billType] = downDic[billType] + (",") + billId;
                        }
                        else
                        {
                            downDic.Add(billType, billId.ToString());
                        }
                    }
                }

                if (upDic.Count > 0)
                {
                    this.Context["ShowUpBlock"] = true;
                    // Only the entry at index 0 is built with firstSkipQuery false.
                    var dicArray = upDic.ToArray();  //将字典转化为数组
                    for (int i = 0; i < dicArray.Length; i++)
                    {
                        int sqlrowindex = dicArray[i].Key;
                        String sqlwhere = dicArray[i].Value;
                        GetDataSourceMain(sqlwhere, sqlrowindex, i);

                    }
                }
                else
                {
                    this.Context["ShowUpBlock"] = false;

                }

                if (downDic.Count > 0)
                {
                    this.Context["ShowDownBlock"] = true;
                    var dicArray = downDic.ToArray();  //将字典转化为数组
                    // The index restarts at 0, so the first downstream type is also built with
                    // firstSkipQuery false.
                    for (int i = 0; i < dicArray.Length; i++)
                    {
                        int sqlrowindex = dicArray[i].Key;
                        String sqlwhere = dicArray[i].Value;
                        GetDataSourceMain(sqlwhere, sqlrowindex, i);

                    }
                }
                else
                {
                    this.Context["ShowDownBlock"] = false;
                }

                //如果上下游显示一个，则网格高度为520；如果上下游都显示，则网格高度为220；
                if (downDic.Count == 0 || upDic.Count == 0)
                {
                    // The height is 520 when either side is empty; otherwise the 220 default
                    // stays.
                    this.Context["GridHeight"] = 520;
                }

                //没有上游单据或者上下游都有单据时的刷新按钮判断。
                if (upDic.Count == 0 || (upDic.Count > 0 && downDic.Count > 0))
                {
                    // As in the other controller, this flag is true only when there are upstream
                    // bills and no downstream ones.
                    this.Context["ShowDownUpFreshButton"] = false;
                }
                else
                {
                    this.Context["ShowDownUpFreshButton"] = true;
                }



                //先处理上游区域的刷新按钮。只有上游有单据，下游没有时才显示。
                if (upDic.Count > 0 && downDic.Count == 0)
                {
                    // This flag is always the opposite of ShowDownUpFreshButton.
                    this.Context["ShowUpFreshButton"] = false;
                }
                else
                {
                    this.Context["ShowUpFreshButton"] = true;
                }



                //处理上游
                string upjsonstr = "[";
                foreach (var up in upDic)
                {
                    upjsonstr += "{\"billtype\":" + up.Key + ",\"billnumberid\":\"" + up.Value + "\"},";
                }
                // With no upstream bills this yields "[]".
                this.Context["uplist"] = upjsonstr.TrimEnd(',') + "]";
                //处理下游
                string downjsonstr = "[";
                foreach (var down in downDic)
                {
                    downjsonstr += "{\"billtype\":" + down.Key + ",\"billnumberid\":\"" + down.Value + "\"},";
                }
                this.Context["downlist"] = downjsonstr.TrimEnd(',') + "]";

            }
        }

        /// <summary>
        /// 获取表格数据
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="fristNumber">序号，0表示首个</param>
        public void GetDataSourceMain(string billnumberid, int billtype, int fristNumber)
        {
            JoinBillQueryPageParam join = new JoinBillQueryPageParam();
            join.BillType = billtype;
            join.BillNumberID = billnumberid;
            join.OperatorID = SessionManager.EID;
            // This page's grids use Web_SelectQCJoinQueryBill, which GetDataSource below also
            // calls.
            join.ExecSql = "Web_SelectQCJoinQueryBill";
            if (fristNumber == 0)  //0表示是first模式
                join.firstSkipQuery = false;

            // Types outside the three constants get no data source here.
            switch (billtype)
            {
                case UpSelfMadePQBillType:
                    this.Context["UpSelfMadePQDataSource"] = new JoinBillQueryDataProvider(join);
                    break;
                case DownSelfMadeReceiveBillType:
                    this.Context["DownSelfMadeReceiveDataSource"] = new JoinBillQueryDataProvider(join);
                    break;
                case DownSelfMadeQCRejectBillType:
                    this.Context["DownSelfMadeQCRejectDataSource"] = new JoinBillQueryDataProvider(join);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取数据集
        /// </summary>
        [WebMethod]
        public DataTable GetDataSource(string BillNumberID, int BillType)
        {
            // Calls the procedure directly rather than through a provider, so no firstSkipQuery
            // applies; a null or empty ID list returns an empty table without a database call.
            DataTable result = new DataTable();
            if (string.IsNullOrEmpty(BillNumberID))
                return result;

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                // The operator comes from the session, not from the page parameters.
                parms.Add("@OperatorID", SessionManager.EID);
                parms.Add("@BillNumberID", BillNumberID);
                parms.Add("@BillType", BillType);
                result = db.QueryDataTable("Web_SelectQCJoinQueryBill", parms, null, null, CommandType.StoredProcedure);
            }

            return result;

        }

        /// <summary>
        /// 只获取某个单据对应下表格的数据
        /// </summary>
        [WebMethod]
        public DataTable GetOneGridData(SelectQueryBillPageParam parentBillInfo, int queryBillType, bool isUpOrDown)
        {
            // Repeats the lookup for the parent bill and keeps only the IDs of the clicked type
            // and direction.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@BillNumberID", parentBillInfo.BillNumberID);
                parms.Add("@BillType", parentBillInfo.BillType);
                //通过存储过程获取上下游单据存储过程：Web_SelectQueryBill_CheckUpAndDown
                DataTable dt = db.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", parms, null, null, CommandType.StoredProcedure);

                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                int billType = 0;
                Int64 billId = 0;
                int upOrdown = 0;
                //然后循环判读：如果该单据上游单据集合中有此单据，则向上游集合里追加单据ID，如果没有，则新增一个单据类型及搜索ID的集合
                foreach (DataRow dr in dt.AsEnumerable())
                {
                    billType = dr.Field<int>("BillType");
                    if (queryBillType == billType)  //匹配上和点击的单据类型一致才处理
                    {
                        billId = dr.Field<long>("BillNumberID");
                        upOrdown = dr.Field<int>("UpOrDown");
                        // true selects UpOrDown 0 and false selects UpOrDown 1; any other value is
                        // dropped.
                        if ((isUpOrDown && upOrdown == 0) || (isUpOrDown == false && upOrdown == 1))
                        {
                            sb.Append("," + billId);
                        }
                    }
                }

                if (sb.Length == 0)
                {
                    // If no bill matches, the method returns null rather than an empty table.
                    return null;
                }
                else
                {
                    // Strips the leading comma, so ",30,31" becomes "30,31", before querying.
                    return GetDataSource(sb.ToString().TrimStart(','), queryBillType);
                }
            }
        }
    }
}
