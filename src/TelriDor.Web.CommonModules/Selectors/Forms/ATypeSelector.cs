/*
 * Serves a picker page for account items whose behaviour depends on a bill type, plus web methods
 * that query the Ac_Items table. Initialize reads pageParams and sets PreType and Type on it. It
 * then builds the pager data source from those parameters and writes display flags and a title
 * into Context. ChooseType returns the leaf items under a given TypeID as JSON, and the item set
 * it searches depends on the bill type and the type name. The other web methods return the highest
 * child UserCode or the newest child type name under a parent, or run a stored procedure for
 * copying a category.
 */
using System;
using System.Linq;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;


namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// ATypeSelector
    /// </summary>
    public class ATypeSelector : ParamsPagerController<ATypeSelecotrPageParam>
    {
        public override void Initialize()
        {
            // The base call must come first, because every later step reads pageParams.
            base.Initialize();
            // The add button shows only when the fixed-all-add limit is on and the finance user
            // setting is off.
            this.Context["btnAddVisible"] = LimitSetting.LIMIT_FIXED_ALL_ADD && !UserConfigSetting.Finance;
            // The two "other" bill types get their own titles and skip the PreType step, so
            // PreType keeps whatever value pageParams already held.
            if (pageParams.BillType == (int)BillType.OTHERINBILLL_VCHTYPE)
            {
                this.Context["Title"] = "收入信息选择";
            }
            else if (pageParams.BillType == (int)BillType.OTHEROUTBILL_VCHTYPE)
            {
                this.Context["Title"] = "支出信息选择";
            }
            else
            {

                // Codes are wrapped in commas on both sides so a lookup of ",1," cannot match
                // inside ",11," or ",160,"; new codes must keep the leading and trailing comma.
                string preArapBillType = ",11,12,45,46,160,141,167,168,172,4,93,85,148,149,195,305,196,181,213,215,";
                string preApBillType = ",34,6,161,145,170,66,128,129,36,84,150,151,212,";
                // Worked example: bill type 93 becomes ",93,", which is found in the ar list, so
                // PreType is "ar"; bill type 34 is found only in the ap list and gives "ap".
                string billtype = pageParams.BillType.ToString();

                // PreType is reset first so a code in neither list ends up empty; the ap check
                // runs second, so a code placed in both lists would end as "ap".
                pageParams.PreType = "";
                if (preArapBillType.Contains("," + billtype + ","))
                    pageParams.PreType = "ar";
                if (preApBillType.Contains("," + billtype + ","))
                    pageParams.PreType = "ap";

                this.Context["Title"] = "项目选择";
            }


            // Only grid-column pickers derive the query category from the bill type; every other
            // picker always queries "bank".
            pageParams.Type = pageParams.IsGridColumn ? GetQueyType((BillType)pageParams.BillType) : "bank";
            // The data source is built only after PreType and Type are set, so at construction it
            // sees their final values.
            this.Context["PagerDataSource"] = new ATypeSelectorDataProvider(this.pageParams);
            // The pager shows five numeric page buttons.
            this.Context["PagerNumericButtonCount"] = 5;
            // This check runs after the title branch above, so for these codes it overrides the
            // title and hides balance and the cid column. Matching is on whole split items, so
            // "70" does not match "703".
            if (Array.IndexOf("703,704,705,706,802,803,804,805,806,711,712,809,810".Split(','), pageParams.BillType.ToString()) > -1)
            {
                this.Context["ShowBalance"] = false;
                this.Context["showCid"] = false;
                this.Context["Title"] = "项目选择";
            }
            else
            {
                // Balance is shown only in grid columns and only when the gathering/pay balance
                // limit is on.
                this.Context["ShowBalance"] = pageParams.IsGridColumn && LimitSetting.LIMIT_GATHERING_PAY_BALANCE;
                this.Context["showCid"] = true;
            }
            // IfMult and the bill type are passed through to the view unchanged.
            this.Context["IfMult"] = pageParams.IfMult;
            this.Context["billType"] = pageParams.BillType;
        }

        /// <summary>
        /// 获取查询的类别
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public string GetQueyType(BillType billtype)
        {
            // "bank" is the fallback, so any code with no case below, such as 11, returns "bank".
            string result = "bank";
            // The enum is switched as an int, so the cases are plain bill-type codes. Some results
            // are the digit strings "1" and "2", not words.
            switch ((int)billtype)
            {
                case 4:
                case 66:
                    result = "gathering";
                    break;
                case 10:
                case 36:
                case 158:
                    result = "expense";
                    break;
                case 93:
                    result = "income";
                    break;
                case 78:
                case 84:
                case 85:
                case 212:
                    result = "capital";
                    break;
                case 77://银行转账
                    result = "zhuan_bank";
                    break;
                case 115:
                case 116:
                    result = "1";
                    break;
                case 128:
                case 129:
                case 204:
                    result = "2";
                    break;
                case 159:
                    result = "credence";
                    break;
                case 201:
                    result = "otherin";
                    break;
                case 202:
                    result = "otherout";
                    break;
                case 703:
                case 704:
                case 705:
                case 711:
                case 712:
                case 802:
                case 803:
                case 804:
                case 805:
                case 809:
                case 810:
                    result = "businesstype";
                    break;
                // Codes 706 and 806 appear in the hidden-balance list in Initialize like the
                // businesstype codes, but they map to a different category.
                case 706:
                case 806:
                    result = "expensestype";
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// 选择对象类别
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="typename"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public string ChooseType(string typeid, string typename = "E", BillType billtype = (BillType)(-1), int cid = 0)
        {
            // Each call opens its own context, and the using block disposes it on both returns,
            // including the early one inside the gathering/payment branch.
            using (IDbContext dbManager = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable obj_table = new DataTable();

                // This parameter set is used only by the three branches after the
                // gathering/payment check. @eid is the session user, and it limits the tree
                // functions to that operator.
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@typeid", typeid);
                pars.Add("@eid", SessionManager.EID);

                // The finance config flag in Sys_Userconfig picks between two item sets: the full
                // tree minus excluded user codes, or only the branches under fixed user codes.
                // Only bill type 4 with a system-row currency for cid also gets user code 2181.
                if (billtype == BillType.GATHERING_VCHTYPE || billtype == BillType.PAYMENT_VCHTYPE)
                {
                    // The gathering/payment batch uses its own parameter names. @chvParid carries
                    // typeid and @cid carries the currency id used in the stored-value check.
                    SqlDbParameters paras = new SqlDbParameters();
                    paras.Add("@billtype", billtype);
                    paras.Add("@chvParid", typeid);
                    paras.Add("@chvOperatorID", SessionManager.EID);
                    paras.Add("@cid", cid);
                    #region 收款单/收款单关联F_AllTreeAssets TreeAssetTable
                    // The batch first fills a temp table with candidate rows, then filters them
                    // once at the end. A missing or null finance setting counts as 0 and takes the
                    // first set.
                    string sql = @"CREATE TABLE #TEMPATYPE
(
	AID			INT,
	TypeID		NVARCHAR(50),
	Fullname	nvarchar(400),
	usercode	nvarchar(400),
    SonNum      int,
    Deleted     BIT	
)
declare @finance int 
select @finance=Value from Sys_Userconfig where ConfigName='finance'
if isnull(@finance,0)=0
	INSERT INTO #TEMPATYPE
	( AID, TypeID, Fullname ,UserCode,SonNum,Deleted)
	SELECT AId,TypeId,FullName,UserCode,SonNum,Deleted FROM F_AllTreeAssetsT(@chvOperatorID) WHERE UserCode NOT IN ('1132','1241','1251','1261','1271')
	UNION ALL    
	SELECT AId,TypeId,FullName,UserCode,SonNum,Deleted FROM F_AllTreeInDebtT(@chvOperatorID) WHERE UserCode NOT IN ('212102','3101','2181')----负债合计
	UNION ALL 
	SELECT AId,TypeId,FullName,UserCode,SonNum,Deleted FROM F_AllTreeOwnerEquityT(@chvOperatorID) WHERE UserCode NOT IN ('3101')  ---所有者权益
	UNION ALL     
	SELECT AId,TypeId,FullName,UserCode,SonNum,Deleted FROM F_AllTreeOwnerCostT(@chvOperatorID)
	UNION ALL 
	SELECT AId,TypeId,FullName,UserCode,SonNum,Deleted FROM F_AllTreeIncomeC(@chvOperatorID)
	UNION ALL 
	SELECT AId,TypeId,FullName,UserCode,SonNum,Deleted FROM F_AllTreeExpenseC(@chvOperatorID)
	
else 
	INSERT INTO #TEMPATYPE
	( AID, TypeID, Fullname ,UserCode,SonNum,Deleted)
	select AID, TypeID, Fullname,UserCode,SonNum,Deleted from Ac_Items where UserCode in ('90','02','04')
	union all
	SELECT  f.AId,f.TypeId,f.FullName,f.UserCode,f.SonNum,f.Deleted FROM F_AllTreeAssetsT(@chvOperatorID)f inner join Ac_Items a on f.TypeId like a.TypeID+'%' and a.UserCode  IN ('100','1151','87') 
	UNION ALL    
	SELECT f.AId,f.TypeId,f.FullName,f.UserCode,f.SonNum,f.Deleted FROM F_AllTreeInDebtT(@chvOperatorID)f inner join Ac_Items a on f.TypeId like a.TypeID+'%' and a.UserCode='2131'
	UNION ALL     
	SELECT AId,TypeId,FullName,UserCode,SonNum,Deleted FROM F_AllTreeOwnerCostT(@chvOperatorID)
	UNION ALL 
	SELECT AId,TypeId,FullName,UserCode,SonNum,Deleted FROM F_AllTreeIncomeC(@chvOperatorID)
	UNION ALL 
	SELECT f.AId,f.TypeId,f.FullName,f.UserCode,f.SonNum,f.Deleted FROM F_AllTreeExpenseC(@chvOperatorID)f  inner join Ac_Items a on f.TypeId like a.TypeID+'%' and a.UserCode='043'
--收款单单独加会有储值
IF @billtype=4 and EXISTS(SELECT TOP 1 1 FROM Ac_Currency WHERE Sysrow = 1 AND CId = @cid)
BEGIN
	INSERT INTO #TEMPATYPE
	SELECT AId,TypeId,FullName,UserCode,SonNum,Deleted FROM F_AllTreeInDebtT(@chvOperatorID) WHERE UserCode IN ('2181')----负债合计
END
select * from #TEMPATYPE where  TypeID like @chvParid+'%' and TypeID<>@chvParid and sonnum=0   AND Deleted=0

";
                    #endregion
                    // The final select excludes typeid itself and keeps descendants whose TypeID
                    // starts with it, so a typeid that is a leaf returns an empty table.
                    obj_table = dbManager.QueryDataTable(sql, paras);
                    return Newtonsoft.Json.JsonConvert.SerializeObject(obj_table);
                }
                // typename is matched exactly: "E" (the default) searches the expense tree, "G"
                // searches F_AllTreeI, and any other value, including null, falls to the last
                // branch.
                if (typename == "E")
                {
                    // Unlike the gathering/payment query, these queries do not exclude typeid
                    // itself. So a leaf typeid can return its own row, while a typeid that matches
                    // nothing returns an empty table.
                    obj_table = dbManager.QueryDataTable(@"select aid,fullname,usercode,sonnum,typeid from ac_items where TypeID like @typeid+'%' and sonnum=0    AND Deleted=0
                    and  aid in (select aid from  F_AllTreeExpenseC(@eid))", pars);
                }
                else if (typename == "G")
                {
                    obj_table = dbManager.QueryDataTable(@"select aid,fullname,usercode,sonnum,typeid from ac_items where TypeID like @typeid+'%' and sonnum=0   AND Deleted=0
                    and  aid in (select aid from  F_AllTreeI(@eid))", pars);
                }
                else
                {
                    // Only this branch returns feerate. Aid 27 is excluded so that item cannot be
                    // picked.
                    obj_table = dbManager.QueryDataTable(@"select aid,fullname,usercode,sonnum,typeid,feerate from ac_items where TypeID like @typeid+'%' and sonnum=0   AND Deleted=0
                    and  aid in (select aid from  F_AllTreeA(@eid) WHERE aid<>'27')", pars);/* 不能选择交易过户项目 */
                }
                // Json.NET writes the DataTable as an array with one object per row, keyed by
                // column name.
                return Newtonsoft.Json.JsonConvert.SerializeObject(obj_table);
            }
        }
        /// <summary>
        /// 根据父节点获取最大 项目类比的Usecode
        /// </summary>
        /// <param name="partypeId"></param>
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // TOP 1 with descending order returns the largest UserCode among the direct children
            // of partypeId, by the column's own ordering.
            string sql = @"select top 1 UserCode from Ac_Items where ParId=@partypeId order by UserCode desc";
            var pars = new SqlDbParameters();
            pars.Add("@partypeId", partypeId);
            string result = "";
            using (var dbManager = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // With no child rows there is no value, and the null check below turns that case
                // into an empty string.
                result = dbManager.ExecuteScalar<string>(sql, pars);
            }
            // The caller always gets a string, so "" means the parent has no children yet.
            if (result != null)
            {
                return result;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the typename of the child with the highest AId under the given parent, or an
        /// empty string when the parent has none.
        /// </summary>
        [WebMethod]
        public string GetTypNameByParID(string typeid)
        {
            using (IDbContext dbManager = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@typeid", typeid);

                // Ordering by AId descending picks the most recently numbered child rather than an
                // alphabetical or user-code order.
                var row = dbManager.SelectFirstRow(@"SELECT typename FROM Ac_Items WHERE ParId=@typeid ORDER BY AId DESC", pars);
                if (row != null)
                {
                    // The empty-string default is passed in, so a row whose typename column yields
                    // no value still returns a string.
                    return row.GetValue("typename", string.Empty);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>判断用于复制类别功能</summary>
        /// <param name="parid"></param>
        /// <param name="typeName"></param>
        [WebMethod]
        public void CheckLimitAddCopyCategory(string parid, string typeName)
        {
            // Type is fixed at 0 and OperatorID comes from the session. The method returns
            // nothing, so its outcome rests entirely on what the procedure does.
            using (IDbContext dbManager = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@parid", parid);
                pars.Add("@baseType", typeName);
                pars.Add("@Type", 0);
                pars.Add("@OperatorID", SessionManager.EID);

                // The procedure gets the parent id and the type name under the parameter name
                // @baseType, not @typeName.
                dbManager.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", pars);
            }
        }
    }
}
