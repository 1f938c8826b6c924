/*
 * Loads and edits one account set's settings. Initialize reads the account row from the master
 * database and, for a positive id, gathers settings from that account's own tenant database
 * through ModifyAccountService, merges them into an AccountSettingDto and puts it and several
 * flags into the page Context. doModflyAccount passes the edited settings back to the service.
 * CheckIsChangeDigit first confirms the account exists in the master database, then checks its
 * tenant database and reports whether its settings may still be edited.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.OpManage.AccountManagement.AccountManage.Dto;
using TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto;
using TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Service;
using TelriDor.Web.Config;
using System;
using System.Dynamic;
using System.Linq;
using System.Web;

namespace TelriDor.Web.OpManage.AccountManagement.ModflyAccount
{
    /// <summary>
    /// 编辑账套
    /// </summary>
    [IsLogin(WebSysType.Service)]
    public class ModflyAccount : ParamsPagerController
    {
        private ModifyAccountService service { get; set; }

        public ModflyAccount()
        {
            // The service is resolved once per controller instance and shared by Initialize and
            // doModflyAccount.
            this.service = this.Resolve<ModifyAccountService>();
        }

        #region 数据库存储方式

        /// <summary>
        /// 获取账套存储的数据库
        /// </summary>
        /// <returns></returns>
        private string getDbName()
        {
            return this.pageParams["dbname"].ToString();
        }
        /// <summary>
        /// 获取id
        /// </summary>
        /// <returns></returns>
        private int getID()
        {
            // A missing id yields -1, so Initialize skips all database reads for it and reports
            // the account as not enabled.
            return this.pageParams.GetValue<int>("id", -1);
        }

        private int getCompanyID()
        {
            // A missing companyid yields 0 and is copied onto the settings unchanged.
            return this.pageParams.GetValue<int>("companyid", 0);
        }

        private AccountManageDto getDbAccountInfo(IDbContext db, int id)
        {
            // The caller owns the context and disposes it; this method only opens it before
            // querying.
            db.Open();
            // The id filter plus top 1 gives at most one row, and FirstOrDefault returns null when
            // the id is not found.
            string sql = "SELECT top 1 ac.id,ac.acode,ac.aname,ac.actived,ac.dbname,ac.display" +
                ",ac.createtime,ac.displayorder  FROM fmd_accountList ac where id=@id";
                      
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@id", id);
            return db.Query<AccountManageDto>(sql, param).FirstOrDefault();
        }

        #endregion

        public override void Initialize()
        {
            base.Initialize();
            var ainfo = new AccountManageDto();
            var setdto = new AccountSettingDto();
            var atype = getID(); //账套id
            var compid = getCompanyID();
            // The SaaS flag decides where the Btype info comes from: the master database when
            // true, the account's own database when false.
            var issaas = MasterConfigSettings.IsSaas;            
            if (atype > 0)
            {
                var bdto = new Bas_BtypeDto();
                // The master read must come first, because ainfo is filled here and then changed
                // inside the tenant block below.
                using (var db = IocInstance.Resolve<IDbContextFactory>(string.Empty).CreateFxMaster())
                {
                    if (issaas)
                    {
                        bdto = service.get_SaasBtypeInfo(db);
                    }
                    ainfo = this.getDbAccountInfo(db, atype); //获取账套信息
                }
                // The account id doubles as the tenant id when opening the account's own database.
                using (var mdb = IocInstance.Resolve<IDbContextFactory>(string.Empty).CreateWithTeantID(atype,0))
                {
                    // Version and product classification come from page parameters, not from the
                    // stored row, and overwrite what was loaded; a null prodcutclassify converts
                    // to 0.
                    ainfo.Ver = this.pageParams["ver"].ToString();
                    ainfo.ProdcutClassify = Convert.ToInt32(this.pageParams["prodcutclassify"]);
                    //这种情况，就是atype>0的正常账套
                    if (!issaas)
                    {
                        bdto = service.get_BtypeInfo(mdb);
                    }
                    var calculationParams = service.GetDefaultValue(mdb);//获取计算参数
                    var dgconfig = service.BildDigitConfiguration(mdb);//获取小数配置默认值
                    var sysconfig = service.get_OpenBill(mdb);// 获取系统配置数据 
                    var UserConfig = service.get_SysUserConfig(mdb);
                    var sysdata = service.get_SysData(mdb);
                    // MapToAccount merges the account row, Btype info and all tenant settings, and
                    // its result replaces the empty DTO created above.
                    setdto = service.MapToAccount(setdto, ainfo, bdto, calculationParams
                        , dgconfig, sysconfig, UserConfig, sysdata);
                }
                
            }

            // For an id of 0 or less, setdto stays a default DTO, and only CompanyID is set on it.
            this.Context["Enabled"] = atype>0; //账套是否启动
            setdto.CompanyID = compid;
            this.Context["accountsettinginfo"] = setdto;
            // This check runs on every load, including when the id is not positive, and it opens a
            // tenant database for that id.
            this.Context["isinvocation"] = IsInvocation(atype);
            this.Context["issaas"] = issaas;
        }

        /// <summary>
        /// 判断当前账套是不是启用
        /// </summary>
        /// <param name="teantID"></param>
        /// <returns></returns>
        private bool IsInvocation(int teantID)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>(string.Empty).CreateWithTeantID(teantID,0))
            {
                var sql = @" SELECT top 1 subvalue FROM sys_sysdata where subname='IsInvocation' ";
                // True only when the stored value is exactly 1; any other value gives false.
                return db.ExecuteSingle<int>(sql, dbTransaction: null) == 1;
            }
        }

        [WebMethod]
        public ResultInfo doModflyAccount(AccountSettingDto pdata)
        {
            // No checks happen here; validation and saving are left to the service.
            return service.doModifyAccount(pdata);
        }

        /// <summary>
        /// 检查账套是否被修改，或者业务发生
        /// </summary>
        /// <param name="id"></param>
        [WebMethod]
        public IHashObject CheckIsChangeDigit(int id)
        {
            //检查账套是否存在
            using (var sdb = IocInstance.Resolve<IDbContextFactory>(string.Empty).CreateFxMaster())
            {
                var ainfo = this.getDbAccountInfo(sdb, id); //获取账套信息
                // A missing row or a non-positive ID counts as a missing account, so the tenant
                // database is never opened.
                if (ainfo == null  || ainfo.ID <= 0)
                {
                    return new HashObject
                    {
                        ["result"] = false,
                        ["msg"] = $"账套信息不存在！"
                    };
                }
                
            }
            //如果没有启动，开账，则可编辑账套内容
            using (var mdb = IocInstance.Resolve<IDbContextFactory>(string.Empty).CreateWithTeantID(id,0))
            {
                // This success response is returned unchanged unless one of the checks below
                // fails.
                var returnJson = new HashObject
                {
                    ["result"] = true,
                    ["msg"] = string.Empty,
                };
                // The query returns 1 when the account is started (IsInvocation = 1) or when the
                // user config inicanmodify is 1; otherwise it returns 0.
                var Sqlcmd = @"IF EXISTS(
                                                    SELECT 1 FROM dbo.Sys_SysData WHERE SubName = 'IsInvocation'  AND SubValue = '1'
                                                    UNION ALL
                                                    SELECT 1 FROM dbo.Sys_Userconfig WHERE ConfigName = 'inicanmodify' AND Value = '1')
                                         BEGIN
                                                        SELECT 1 AS es
                                         END
                                        ELSE
                                        BEGIN
                                                        SELECT 0 AS es
                                         END";
                // The flag check must run before the stored procedure, so an account that is
                // already started returns early and the procedure never runs on it.
                try
                {
                    if (mdb.ExecuteSingle<int>(Sqlcmd, dbTransaction: null) == 1)
                    {
                        //1 表示已启动或已开账，需提示到【系统配置】进行修改
                        returnJson["result"] = false;
                        returnJson["msg"] = $"当前账套已经启用或者已经开账，请进入【系统配置】进行修改";
                        return returnJson;
                    }

                    //0表示没有启动，开账，则检查账套是否有业务,有则不能修改
                    mdb.ExecuteNonQueryProcedure("CheckIsChangeDigit", null, null);
                    
                }
                catch (Exception ex)
                {
                    // Any exception from the flag query or the stored procedure becomes result
                    // false with the exception message as msg, so the caller gets an error
                    // response instead of an unhandled exception.
                    returnJson["result"] = false;
                    returnJson["msg"] = ex.Message;
                    return returnJson;
                }

                // Reached only when the flag query returned 0 and the stored procedure completed
                // without raising an error.
                return returnJson;
            }
        }

    }
}
