/*
 * Manages account-set records in the master FMD_AccountList table: activation, visibility, display
 * order, upgrade and deletion. Most operations open their own master connection through the
 * factory. Several first read the row with GetAccountInfo to get its database name and cloud
 * identifiers. When MasterConfigSettings.IsSaas is set, activation, visibility and deletion are
 * also forwarded through AccountApiProvider. Activation, visibility, upgrade and deletion then
 * clear the MasterConfigSettings, SysDataSetting and UserConfigSetting caches so later reads see
 * the change; the two ordering methods do not.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Logging;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.OpManage.AccountManagement.AccountManage.Dto;
using TelriDor.Web.OpManage.Core.LoginCenterApi.Provider;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.RealTime;
using TelriDor.Web.OpManage.Core.Dtos;

namespace TelriDor.Web.OpManage.AccountManagement.AccountManage.Service
{
	public class AccountManageService : ITransientDependency
	{
		/// <summary>
		/// Told about every successful activation change, so online-user handling reflects the
		/// tenant's new state.
		/// </summary>
		private IOnlineUserManager userManager;

		/// <summary>
		/// Runs the check that must pass before an account may be activated.
		/// </summary>
		private readonly IDogsAppService dogService;

    /// <summary>
    /// Built by the constructor instead of injected, and used only when MasterConfigSettings.IsSaas
    /// is set.
    /// </summary>
    private readonly AccountApiProvider apiProvider;

		public AccountManageService(IDbContextFactory dbContextFacotry, IOnlineUserManager userManager,IDogsAppService dogService)
		{
			DbContextFacotry = dbContextFacotry;
			this.dogService = dogService;
			this.userManager = userManager;
      apiProvider=new AccountApiProvider();
		}
    protected IDbContextFactory DbContextFacotry { get; }
		/// <summary>
		/// Holds the connection opened by doDisplayAccount and doDeleteAccount; since it is
		/// instance state, one service instance should not run those two at once.
		/// </summary>
		protected IDbContext IDbContext { get; set; }
		/// <summary>
		/// 账套激活停用
		/// </summary>
		/// <param name="AccountInfo"></param>
		/// <returns></returns>
    public ResultInfo doActivedAccount(AccountManageDto AccountInfo)
		{
			// Read before any change because the account's database name and cloud IDs come from
			// the stored row, not from the input.
			var _SingleAccountInfo = this.GetAccountInfo(AccountInfo.ID);

			// An empty Actived string means activate (1); any other value, including null, means
			// stop (0).
			int _Actived = AccountInfo.Actived == string.Empty ? 1 : 0;

			ResultInfo result=new ResultInfo();

			result.Code = "";



			if (_Actived == 1)
			{
				using (var conn = DbContextFacotry.CreateFxMaster())
				{
					// The validation result is returned as is when it fails, so nothing is written
					// for a rejected activation.
					var validate = dogService.ValidateActiveAccount(conn, _SingleAccountInfo.ID, 0L);
					if (!validate.IsSuccess())
					{
						return validate;
					}
                }
			}
            using (var conn = DbContextFacotry.CreateFxMaster())
            {
                try
                {
                    string _QueryUpdateActived = "update fmd_accountlist set actived=@actived where id=@id ";

                    //save data to dbmaster databse
                    var parameters = new SqlDbParameters();
                        parameters.Add("@actived", _Actived);
			            parameters.Add("@id", AccountInfo.ID);
			            conn.Execute(_QueryUpdateActived, parameters);

                        // The per-account flag is written only when a database with that name
                        // exists, so a missing database does not fail the call.
                        string _QueryUpdateActivedValidate = @"if EXISTS (SELECT  1  FROM sys.databases where name =@dbname) ";
                        
                        // Closing brackets in the name are doubled so it stays one bracketed
                        // identifier; the same @actived value is copied into the account's
                        // sys_sysdata 'ifValidateAccount' row.
                        _QueryUpdateActivedValidate += " BEGIN   " +
                                                                                                                            " update [" +  (_SingleAccountInfo.DbName ?? string.Empty).Replace("]", "]]") + "].dbo.sys_sysdata SET subvalue = @actived"
                            + "  where subname = 'ifValidateAccount' "
                            + "   END ";

                        // The parameter collection already holds @actived and @id from the first
                        // update; @dbname is added to it for the existence check.
                        parameters.Add("@dbname", AccountInfo.DbName);


                        conn.Execute(_QueryUpdateActivedValidate, parameters);
                    



                    result.Code = "SUCCESS";

                    // Runs only after both updates succeed; an exception in either skips this and
                    // the SaaS call.
                    userManager.UpdateTenant(_SingleAccountInfo.ID, _Actived == 1);
                    if (MasterConfigSettings.IsSaas)
                    {
                      apiProvider.Active(new AccountDto()
                      {
                        YunCID = _SingleAccountInfo.YunCID,
                        AGuid = _SingleAccountInfo.AGUID,
                        Actived = _Actived
                      });
                    }

                    return result;
                }
                catch (Exception ex)
                {
                
                    // The returned log ID goes into Msg so the caller can look up the full
                    // exception.
                    string _errid = IocInstance.Log.Error(ex);
                    conn.Rollback();
                    result.Code = "ERROR";
                    result.Msg = string.Format("LogID:{0}", _errid);
                    Log.Error(ex.Message);
                }
                finally
                {
                    // Runs on success, failure and early return alike, so cached account settings
                    // are always dropped.
                    MasterConfigSettings.InvalidateCache();
                    SysDataSetting.Clear();
                    UserConfigSetting.Clear();
                }
            }

			// Reached only after an exception, with Code "ERROR".
			return result;
		}

		/// <summary>
		/// 账套显示隐藏
		/// </summary>
		/// <param name="AccountInfo"></param>
		/// <returns></returns>
		public bool doDisplayAccount(AccountManageDto AccountInfo)
		{
            // Stays false if the update matches no row or anything throws.
            var result=false;
            try
            {
                var _SingleAccountInfo = this.GetAccountInfo(AccountInfo.ID);
                using (IDbContext = DbContextFacotry.CreateFxMaster())
                {
                    // The row must match ID, code and name all together, so stale input leaves it
                    // unchanged.
                    string _QueryUpdateActived = "update fmd_accountlist set display=@display where id=@id and acode=@acode and aname=@aname";

                    var parameters = new SqlDbParameters();
                    // The mapping is the reverse of activation: an empty Display string hides the
                    // account (0) and any other value shows it (1).
                    parameters.Add("@display", AccountInfo.Display == string.Empty ? 0 : 1);
                    parameters.Add("@id", AccountInfo.ID);
                    parameters.Add("@acode", AccountInfo.ACode);
                    parameters.Add("@aname", AccountInfo.AName);
                    result = IDbContext.Execute(_QueryUpdateActived, parameters) > 0 ? true : false;
                    // The SaaS call is made even when the local update matched no row.
                    if (MasterConfigSettings.IsSaas)
                    {
                      apiProvider.Display(new AccountDto()
                      {
                        YunCID = _SingleAccountInfo.YunCID,
                        AGuid = _SingleAccountInfo.AGUID,
                        Display = AccountInfo.Display == string.Empty ? 0 : 1
                      });
                    }
                }
                MasterConfigSettings.InvalidateCache();

                SysDataSetting.Clear();
                UserConfigSetting.Clear();
            }
            catch (Exception ex)
            {
            
                // Only the message is logged and the caller just gets false.
                Log.Error(ex.Message);
            }
            return result;
		
		
		}
        /// <summary>
        /// 账套排序
        /// </summary>
        /// <param name="accountOrder"></param>
        /// <returns></returns>
        public ResultInfo AccountOrders(AccountOrderDto accountOrder)
        {
            ResultInfo rs = new ResultInfo();
            rs.Code = "";
            try
            {



                IList<OrdersAccountList> accountList = new List<OrdersAccountList>();
                using (var conn = this.DbContextFacotry.CreateFxMaster())
                {
                    // NewOrder is a constant 0 column; ordering by ID as well makes the order
                    // stable among equal displayorder values.
                    var qSql = "SELECT id,displayorder,0 as NewOrder FROM FMD_AccountList ORDER BY displayOrder,ID";
                    accountList = conn.Query<OrdersAccountList>(qSql).AsList() ?? new List<OrdersAccountList>();
                }
                var cnt = accountList.Count;
                // With fewer than two rows nothing can move, so it reports success without
                // writing.
                if (cnt < 2)
                {
                    rs.Code = "SUCCESS";
                    rs.Msg = "小于两条数据的排序无意义";
                    return rs;
                }
                IList<OrdersAccountList> newOrder = new List<OrdersAccountList>();//新的排序号

                int newIndex = 0;
                // preItem and nextItem are kept across iterations and updated only when a
                // neighbour exists.
                OrdersAccountList preItem = null;//当前项的前一项
                OrdersAccountList nextItem = null;//当前项的后一项

                IList<string> uStr = new List<string>();

                // Each row gets its 1-based position as its new order. Example with IDs 5, 7, 9
                // and "up" on 9: (5,1) and (7,2) are added, then (7,2) is removed and (9,2), (7,3)
                // are added.
                for (int i = 0; i < cnt; i++)
                {
                    newIndex = i + 1;
                    var curr = accountList[i];
                    if (i > 0)
                    {
                        preItem = accountList[i - 1];
                    }
                    if (i + 1 < accountList.Count)
                    {
                        nextItem = accountList[i + 1];
                    }

                    // When no row has the requested ID, every row is simply renumbered 1..n.
                    if (curr.ID == accountOrder.ID)
                    {
                        // A null Operation throws here and ends in the ERROR result.
                        string operation = accountOrder.Operation.ToLower().Trim();
                        // "down" on 5 in 5, 7, 9 adds (7,1) and (5,2), and i++ skips row 7, which
                        // is already written; row 9 then gets (9,3).
                        if (operation.Equals("down") && nextItem != null)
                        {
                            uStr.Add(string.Format("({0},{1})", nextItem.ID, newIndex));
                            uStr.Add(string.Format("({0},{1})", curr.ID, newIndex + 1));
                            i++;
                        }
                        if (operation.Equals("up") && preItem != null)
                        {
                            // Before the matched row, one pair has been added per row, so index
                            // i-1 is the previous row's pair and is replaced by the swapped pair.
                            uStr.RemoveAt(i - 1);
                            uStr.Add(string.Format("({0},{1})", curr.ID, newIndex - 1));
                            uStr.Add(string.Format("({0},{1})", preItem.ID, newIndex));
                        }

                    }
                    else
                    {
                        uStr.Add(string.Format("({0},{1})", curr.ID, newIndex));
                    }
                }
                // Produces a VALUES list such as "(5,1),(9,2),(7,3)" for updateOrderSql.
                var values = string.Join(",", uStr.ToArray());
                using (var conn = this.DbContextFacotry.CreateFxMaster())
                {
                    var qSql = updateOrderSql(values);
                    // All new orders are written in one statement, so the list is renumbered
                    // together.
                    conn.Execute(qSql);
                }
                rs.Code = "SUCCESS";
                rs.Msg = "";
                return rs;
            }
            catch (Exception ex)
            {
                
                Log.Error(ex.Message);
                rs.Code = "ERROR";
                rs.Msg = ex.Message;
            }
            return rs;
        }
        public ResultInfo AccountTop(AccountManageDto accountOrder)
        {
            ResultInfo rs = new ResultInfo();
            rs.Code = "";
            using (var conn = this.DbContextFacotry.CreateFxMaster())
            {
                try
                {
                    // Rows with a numeric order below the target's current order move down one
                    // place. Example: orders 1, 2, 3 with the target at 3 become 2, 3, and the
                    // target then gets 1.
                    var qSql = @"UPDATE FMD_AccountList SET displayorder=DisplayOrder+1 where ISNUMERIC(DisplayOrder)=1 and DisplayOrder<@displayOrder;";

                    qSql += " UPDATE FMD_AccountList SET displayorder=1 where id=@Id;";
                    var parameters = new SqlDbParameters();
                    parameters.Add("@displayOrder", accountOrder.DisplayOrder);
                    parameters.Add("@Id", accountOrder.ID);
                    // Execute returns the rows changed by both statements; zero means the ID and
                    // order matched nothing.
                    if (conn.Execute(qSql, parameters) <= 0)
                    {
                        rs.Code = "fail";
                        rs.Msg = "修改失败";
                        return rs;
                    }
                    rs.Code = "SUCCESS";
                    rs.Msg = "";
                    return rs;
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message);
                    rs.Code = "ERROR";
                    rs.Msg = ex.Message;
                }
            }
            return rs;
        }
        /// <summary>
        /// Joins FMD_AccountList to a VALUES table of (id, orders) pairs and copies orders into
        /// displayorder for each matching ID.
        /// </summary>
        private string updateOrderSql(string values)
        {
            var sbSql = new System.Text.StringBuilder();
            sbSql.Append(" UPDATE FMD_AccountList SET displayorder=b.orders ");
            sbSql.Append("  FROM FMD_AccountList A INNER JOIN ( ");
            sbSql.Append(" SELECT id,orders FROM ( ");
            sbSql.Append(string.Format(" values{0}", values));
            sbSql.Append(" )newOrder(id,orders)) B ON A.id=B.ID ");
            return sbSql.ToString();
        }
        /// <summary>
        /// 获取指定账套数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private AccountManageDto GetAccountInfo(int id)
        {

            try
            {
                using (var conn = DbContextFacotry.CreateFxMaster())
                {
                    // Version and product tag are added as constant columns so the DTO's Ver and
                    // Pro are filled from the running build.
                    var _getDataSQL = "SELECT id,DBName,Acode,AName,display,Actived,CreateTime,DisplayOrder, '" + VersionInfo.GetVersion + "' as [ver], '" + VersionInfo.ProductTag.ToString() + "' as pro,YunCID,AGUID FROM fmd_accountlist  where id=@id";

                    var parameters = new SqlDbParameters();
                    parameters.Add("@id", id);

                    var result=conn.Query<AccountManageDto>(_getDataSQL, parameters);
                    // A missing row gives a new empty DTO whose ID is -1, not null, so callers can
                    // read it without a null check.
                    return result.SingleOrDefault()??new AccountManageDto();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                // Errors are logged and passed on, so callers that fetch first stop before writing
                // anything.
                throw ex;
            }
        }
		/// <summary>
		/// 账套升级操作
		/// </summary>
		/// <param name="AccountInfo"></param>
		/// <returns></returns>
        public ResultInfo InvocationSave(AccountManageDto AccountInfo)
		{
		    ResultInfo result = new ResultInfo();
			try
			{
                // Opens a connection to the account's own database, chosen by its ID, not to the
                // master database.
                using (var dbconn = this.DbContextFacotry.CreateWithTeantID((long)AccountInfo.ID))
	            {
                    string _upResult = dbconn.ExecuteScalar<string>("Gp_DoInvocationAccountManage",null,null,null,System.Data.CommandType.StoredProcedure);
                    // Only the scalar "1" counts as success; any other value falls through with
                    // Code left unset.
                    if (_upResult=="1")
                    {
                        result.Code = "SUCCESS";
                        result.Msg = "";
                        return result;
                    }
	            }
			}
            catch (SqlException sqlex)
            {
                // A SqlException returns only its message, while other exceptions also include a
                // log ID.
                IocInstance.Log.Error(sqlex);
                result.Code = "ERROR";
                result.Msg = string.Format("{0}", sqlex.Message);
                Log.Error(sqlex.Message);
                return result;
            }
			catch (Exception ex)
			{
				
                string _errid = IocInstance.Log.Error(ex);
                result.Code = "ERROR";
                result.Msg = string.Format("{0},LogID:{1}", ex.Message, _errid);
                Log.Error(ex.Message);
                return result;
			}
			finally
			{
			    // Caches are cleared on every path, including a failed upgrade.
			    MasterConfigSettings.InvalidateCache();
                SysDataSetting.Clear();
                UserConfigSetting.Clear();
			}
			return result;
		}
		/// <summary>
		/// 删除账套数据
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public string doDeleteAccount(int id)
		{
			try
			{
				// The row is read before deletion because its cloud IDs are still needed for the
				// SaaS call afterwards.
				var _SingleAccountInfo = this.GetAccountInfo(id);

				string result = "失败";
				using (IDbContext = DbContextFacotry.CreateFxMaster())
				{
					string _DeleteAccountListSQL = "DELETE FROM FMD_AccountList where id = @id";

                    var parameters = new SqlDbParameters();
					parameters.Add("@id", id);
					if (IDbContext.Execute(_DeleteAccountListSQL, parameters) > 0)
					{
						result = "成功";

                        // The SaaS deletion is sent only when the local delete removed a row.
                        if (MasterConfigSettings.IsSaas)
                        {
                          apiProvider.Del(new AccountDto()
                          {
                            YunCID = _SingleAccountInfo.YunCID,
                            AGuid = _SingleAccountInfo.AGUID
                          });
                        }
					}
				}
                MasterConfigSettings.InvalidateCache();
			    SysDataSetting.Clear();
                UserConfigSetting.Clear();
				return result;
			}
			catch (Exception ex)
			{
				
				Log.Error(ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Receives the rows read by AccountOrders in their current display order.
		/// </summary>
		private class OrdersAccountList
		{
			public int ID { get; set; }

			public int DisplayOrder { get; set; }

			public int NewOrder { get; set; }
		}
	}
}
