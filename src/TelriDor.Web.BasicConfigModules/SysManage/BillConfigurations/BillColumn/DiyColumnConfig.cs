/*
 * Backs the custom column settings page for bills. Initialize sends the text selector groups to
 * the client, loads the index grid and the in-detail grid for bill type 11 through BindData, and
 * leaves the out-detail and procedure grids empty. BindData reads one grid's column settings from
 * Gp_GetDiyDataConfig, with two current config switches added to its parameters. SaveData flattens
 * up to four client grids into a single DataTable through GenerateTable. It then passes that table
 * as the @details parameter to GP_SaveBillDiyColumnsConfig inside a transaction.
 * DiyColumnConfigPageAction is the page's limit type and adds no permissions.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate.SysManage.BillConfigurations;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Operator;
using Galbenia.Web.Ajax;
using TelriDor.Web.Logger;
using System.Collections.Generic;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor;
using Galbenia.Web.Script;
using System.Web;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillColumn
{
    /// <summary>
    /// The generic argument ties this page to DiyColumnConfigPageAction for its limit and menu
    /// checks.
    /// </summary>
    public class DiyColumnConfig : OperatorPage<DiyColumnConfigPageAction>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Written as "value=text" pairs joined by commas, for the client-side selector group
            // list.
            var list = EnumDescriptionAttribute.GetFieldTexts(typeof(TextSelectorGroup)).Select(t => string.Format("{0}={1}",t.EnumValue,t.EnumText));
            // With two group fields (1, "A") and (2, "B"), the client receives "1=A,2=B".
            Context["textselectorgroup"] = string.Join(",",list);

            //单据序时簿的数据
            Context["GridIndex"] = BindData(11, 1, string.Empty);
            // Both grids loaded at start are for bill type 11 and are read with an empty in/out
            // value. ifindex 1 selects the index grid and 0 selects the detail grid.
            Context["GridDetailIn"] = BindData(11, 0, string.Empty);
            // The out-detail and procedure grids are not loaded here and start as null.
            Context["GridDetailOut"] = null;
            Context["GridDetailProcedure"] = null;

            // Exposes the S1 version check to client script, so the page can adapt without another
            // request.
            AddClientContext("IsS1Version", TelriDor.Web.Core.VersionInfo.IsS1Version(), true);
        }

  

        /// <summary>
        /// Also callable from the client. Each call opens its own context. The third-party pay and
        /// stock type settings are read at call time, so the returned rows follow the current
        /// configuration. The final true argument to QueryDataTable is passed through unchanged.
        /// </summary>
        [WebMethod]
        public DataTable BindData(int billtype, int ifindex, string inorout)
        {
            using (IDbContext conn = Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparm = new SqlDbParameters();
                var dt = new DataTable();
                dbparm.Add("@billtype", billtype);
                dbparm.Add("@InOut", inorout);
                dbparm.Add("@ifindex", ifindex);
                // Booleans are sent to the procedure as 1 or 0.
                dbparm.Add("@isUsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay ? 1 : 0);
                dbparm.Add("@ifstype", UserConfigSetting.IfSType ? 1 : 0);
                return conn.QueryDataTable("Gp_GetDiyDataConfig", dbparm, null, null, System.Data.CommandType.StoredProcedure, true);
            }
        }

        /// <summary>
        /// Saves every grid of one bill in a single procedure call. The bill type written on each
        /// row comes from entity.BillType, not from the items.
        /// </summary>
        [WebMethod]
        public void SaveData(DiyColumnConfigEntity entity)
        {
            using (IDbContext conn = Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparm = new SqlDbParameters();
                // The column names and types must match what GP_SaveBillDiyColumnsConfig expects
                // in its @details table parameter.
                var tb = new DataTable();

                tb.Columns.Add("ConfigModuleId", typeof(System.String));
                tb.Columns.Add("BillType", typeof(System.Int32));
                tb.Columns.Add("CustomColumnId", typeof(System.Int32));
                tb.Columns.Add("Label", typeof(System.String));
                tb.Columns.Add("SysDiyname", typeof(System.String));
                tb.Columns.Add("IsVisible", typeof(System.Int32));
                tb.Columns.Add("IsRequired", typeof(System.Int32));
                tb.Columns.Add("CustomDisColumnId", typeof(System.Int32));
                tb.Columns.Add("IfIndex", typeof(System.Int32));
                tb.Columns.Add("IsDisplay", typeof(System.Int32));
                tb.Columns.Add("ShowOrder", typeof(System.Int32));
                tb.Columns.Add("DetailPart", typeof(System.Int32));
                tb.Columns.Add("DataTypeID", typeof(System.Int32));
                tb.Columns.Add("IsTextSelector", typeof(bool));
                tb.Columns.Add("IsReadOnly", typeof(bool));
                tb.Columns.Add("TextColumnID", typeof(System.String));
                tb.Columns.Add("SelectorGroup", typeof(System.Int32));


                // All grids go into one table. Only the index grid is flagged IfIndex=1, and null
                // or empty grids add no rows.
                if (entity.GridIndex != null && entity.GridIndex.Count > 0)
                {
                    GenerateTable(tb, entity.GridIndex, entity.BillType, true);
                }
                if (entity.GridDetailIn != null && entity.GridDetailIn.Count > 0)
                {
                    GenerateTable(tb, entity.GridDetailIn, entity.BillType, false);
                }
                if (entity.GridDetailOut != null && entity.GridDetailOut.Count > 0)
                {
                    GenerateTable(tb, entity.GridDetailOut, entity.BillType, false);
                }
                if (entity.GridDetailProcedure != null && entity.GridDetailProcedure.Count > 0)
                {
                    GenerateTable(tb, entity.GridDetailProcedure, entity.BillType, false);
                }




                // Save errors are rolled back, logged and rethrown, so the client sees that the
                // save failed.
                try
                {
                    // The transaction is passed to the procedure call, so the save runs inside it
                    // and can be undone as a whole.
                    var tran = conn.BeginTransaction();
                    dbparm.Add("@details", tb);
                    conn.ExecuteNonQueryProcedure("GP_SaveBillDiyColumnsConfig", dbparm, tran);

                    // Commit and rollback happen only when a transaction is still open on the
                    // connection.
                    if (conn.HasBeginTransaction())
                    {
                        // The commit comes only after the procedure returns, so a failure in the
                        // call skips it and goes to the rollback below.
                        conn.Commit();
                    }

                }
                catch (Exception ex)
                {
                    if (conn.HasBeginTransaction())
                    {
                        conn.Rollback();
                    }

                    LogWrite.Exception(ex);
                    // A bare throw keeps the original exception and its stack trace after the
                    // rollback and the log entry.
                    throw;

                }



            }
        }


        /// <summary>
        /// Every row is stamped with the entity's bill type and the ifindex flag of its grid,
        /// whatever the item itself carries.
        /// </summary>
        private void GenerateTable(DataTable dt, List<DiyColumnDetail> detail, int billtype, bool ifindex)
        {

            // Rows are appended in list order after any rows from earlier grids. For example, 3
            // index items followed by 2 in-detail items give 5 rows, and only the first three have
            // IfIndex 1.
            foreach (var item in detail)
            {
                DataRow row = dt.NewRow();
                row["BillType"] = billtype;
                row["ConfigModuleId"] = item.ConfigModuleId;
                row["CustomColumnId"] = item.CustomColumnId;
                row["Label"] = item.Label;
                row["SysDiyname"] = item.SysDiyname;
                row["IsVisible"] = item.IsVisible;
                row["IsRequired"] = item.IsRequired;
                row["CustomDisColumnId"] = item.CustomDisColumnId;
                // The grid flag is turned into the 1 or 0 that the Int32 IfIndex column holds.
                row["IfIndex"] = ifindex == true ? 1 : 0;
                row["IsDisplay"] = item.IsDisplay;
                row["ShowOrder"] = item.ShowOrder;
                row["DetailPart"] = item.DetailPart;
                row["DataTypeID"] = item.DataTypeID;
                // IsTextSelector and IsReadOnly are bool columns, while the other flags are Int32.
                // A value that cannot be converted to its column type makes the assignment throw
                // before the row is added.
                row["IsTextSelector"] = item.IsTextSelector;
                row["IsReadOnly"] = item.IsReadOnly;
                row["TextColumnID"] = item.TextColumnID;
                row["SelectorGroup"] = item.SelectorGroup;
                dt.Rows.Add(row);
            }


        }


    }

    /// <summary>
    /// Grants no limit items and no page owners, and always shows in the menu.
    /// </summary>
    public class DiyColumnConfigPageAction : IPageLimit
    {
        public bool IsMenu
        {
            get
            {
                return true;
            }
        }

        public System.Collections.Generic.List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>();
        }

        /// <summary>
        /// As on the numbering page, penum is ignored and an empty list is returned.
        /// </summary>
        public System.Collections.Generic.List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum>();
        }

        public bool ShowMenu()
        {
            return true;
        }
    }
}
