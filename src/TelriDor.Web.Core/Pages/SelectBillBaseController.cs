/*
 * Base for bill-selection pages whose parameters carry a start date and an end date. Initialize
 * adds the session user to the client context, then asks the derived class, through
 * InitializeContext, to fill an InitializeContextList; every entry in it is then copied into the
 * client context. The GetSearchBillCondition web method builds SQL that lists the searchable
 * columns for one or more bill types. For the production and subcontract source bill types in its
 * switch, it also includes DetailPart 1 columns.
 */
using System;
using System.Linq;
using System.Text;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.Pages
{
    /// <summary>
    /// 提供IOC依赖注入的界面类容器[PageLimit 用来做按钮权限]
    /// 采用依赖注入的，都采用这个做基类
    /// </summary>
    [NeedLogin]
    public abstract class SelectBillBaseController<T> : ParamsPagerController<T>
        where T : SelectBillPageBaseParams, IPageParams
    {

        /// <summary>
        /// 保存上下文参数，如果 pagedata 需要使用，只能用下面的方法进行设置
        /// </summary>
        /// <param name="item"></param>
        protected abstract void InitializeContext(InitializeContextList item);

        #region 构造
        public SelectBillBaseController()
        {
        }

        #endregion

        #region 页面属性

        /// <summary>
        /// 业务相关扩展配置
        /// </summary>
        protected ISelectBillConfiguration selectBillConfiguration { get; set; }
        #endregion

        #region  页面初始化
        /// <summary>
        /// 初始化页面
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            AddClientContext("SessionUserID", SessionManager.EID, true);
            BindContextValue();
        }


        void BindContextValue()
        {
            InitializeContextList contextlist = new InitializeContextList();

            // The derived class fills the list here, and each entry's key and value are then added
            // to the client context one at a time.
            InitializeContext(contextlist);

            foreach (var item in contextlist.GetAllContext())
            {
                var itemvalue = item.Value;
                // item.Value is itself a wrapper; its Value is what reaches the client.
                AddClientContext(item.Key, itemvalue.Value, true);
            }
        }
        #endregion


        #region webmethod


        [WebMethod]
        public void Test()
        {
        }
        #region 导入搜索条件控件 插入到WebPage上
        [WebMethod]
        /// <summary>
        /// 获取选单界面搜索条件
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="sourebilltype"></param>
        /// <returns></returns>
        public HashObject GetSearchBillCondition(string billtype, int sourebilltype)
        {
            HashObject ho = new HashObject();
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@billtype", billtype);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                StringBuilder sbsql = new StringBuilder();
                // The billtype string is passed to f_split with a comma separator, and column a is
                // matched against T1.BillType. Rows are grouped per column, so definitions
                // repeated across bill types collapse into one row using MAX of the name and
                // selector fields. Only ColumnID below 138 with IsDisplay = 1 qualifies.
                // DetailPart is shifted up by one in the output, and DetailPart 1 names get the
                // 产成品 prefix.
                sbsql.Append(@"select case when t2.DetailPart = 1 then '产成品' else ''end + max(t2.DisplayName)DisplayName
                    , t2.DataTypeID, t3.ColumnName as DataField, t2.DetailPart+1 as DetailPart
                    , max(cast(IsTextSelector as int))IsTextSelector, max(TextColumnID)TextColumnID, t3.ColumnID 
                    from Sys_Column_ConfigMoudle T1 
                    inner join Sys_Column_UserDefine T2 on t1.ConfigModuleID = t2.ConfigModuleID 
                    inner  join Sys_Column_UserDefineDisplayName t3 on t2.ColumnID = t3.ColumnID 
                    inner join f_split(@billtype,',')fs on T1.BillType = fs.a 
                    where t3.ColumnID < 138  and IsDisplay = 1 ");
                // The listed self-made and subcontract source types also include DetailPart 1
                // rows; every other value, including unknown ones, gets DetailPart 0 only. For
                // example, a subcontract receive source gets parts 0 and 1, which are returned as
                // 1 and 2.
                switch (sourebilltype)
                {
                    case (int)BillType.SELFMADE_TASKBILL_VCHTYPE:
                    case (int)BillType.SELFMADE_MATERIALBILL_VCHTYPE:
                    case (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE:
                    case (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE:
                    case (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE:
                    case (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE:
                    case (int)BillType.SELFMADE_TICKET_VCHTYPE:
                    case (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE:
                    case (int)BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE:
                    case (int)BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE:
                    case (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE:
                    case (int)BillType.SUBCONTRACT_BACKBILL_VCHTYPE:
                        sbsql.Append(" AND t2.DetailPart in( 0,1) ");
                        break;
                    default:
                        sbsql.Append(" AND t2.DetailPart = 0 ");
                        break;
                }
                // GROUP BY and ORDER BY are appended after the DetailPart filter, so the WHERE
                // clause is complete before them.
                sbsql.Append(" group by t2.DataTypeID,t3.ColumnName,t2.DetailPart ,t3.ColumnID order by t3.ColumnID ");

                // Only @billtype is bound as a parameter; sourebilltype changes the SQL text
                // alone. The rows are returned under enablecontrol.
                ho["enablecontrol"] = dbContext.Query(sbsql.ToString(), parm, commandType: System.Data.CommandType.Text);
            }

            return ho;
        }
        #endregion

        #endregion

    }

    /// <summary>
    /// 消息扩展容器类
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SelectBillPageBaseParams : PageBaseParams
    {
        /// <summary>
        /// StartDate and EndDate are kept as strings, and their format is not checked here.
        /// </summary>
        public string StartDate { get; set; }

        public string EndDate { get; set; }
    }
}
