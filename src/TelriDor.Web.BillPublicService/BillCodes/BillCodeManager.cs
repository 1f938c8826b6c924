/*
 * Produces bill codes by calling the Gp_GetBillCode stored procedure and reading its @BCode
 * output, and stores custom-format code seeds through GP_SaveBillCode_Seed. GetBillCode first
 * honours the cached IfBillCode setting and then defers to AlwaysGetBillCode. When a configurable
 * code rule exists for the bill type, AlwaysGetBillCode passes the entity through after filling a
 * missing stock or workshop name; otherwise it sends a new entity carrying the current month and
 * day. Each code method has an overload taking an IDbContext, so the procedure can run inside the
 * caller's transaction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BillPublicService.BillCodes
{
    /// <summary>
    /// 单据编号获取操作
    /// </summary>
    [Serializable]
    public class GetBillCodeEntity : IEntity
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 年月日，如2012030900001  年月 = @Month  = CONVERT(char(4),YEAR(GETDATE))+CONVERT(char(2),Month(GETDATE()))
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public string KFullName { get; set; }


        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 之前硬编码传0
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 之前硬编码传-1
        /// </summary>
        public long BillNumberID { get; set; }

        public string DFullName { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 是否需要更新Gp_Bill_Code_Seed
        /// </summary>
        public bool NeedUpdateCodeSeed { get; set; } = false;

        public string DealBFullName { get; set; }

        /// <summary>
        /// 车间
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// The ids behind the names above (职员, 部门, 往来单位, 仓库) and the maker, which a caller
        /// generating bills hands on with them; the code itself is formed from the names
        /// </summary>
        public int EID { get; set; }

        public int DID { get; set; }

        public int DealBID { get; set; }

        public int KID { get; set; }

        public int Maker { get; set; }

    }




    /// <summary>
    /// 保存订制格式的单据编号种子号
    /// </summary>
    public class SaveSeedEntity : DomainEntityContext
    {

        /// <summary>
        /// SaveSeed executes on this context and its open transaction, so the seed is saved
        /// together with the caller's other work on that context.
        /// </summary>
        public SaveSeedEntity(IDbContext conn) : base(conn)
        {
        }

        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

    }


    /// <summary>
    /// 单据编号管理
    /// </summary>
    public class BillCodeManager : IBillCodeManager
    {

        private IDbContextFactory dbFactory;
        private ILogger logger;
        private ICacheDefineManager cacheManager;

        /// <summary>
        /// The constructor replaces this with the session's cached user config, so IfBillCode is
        /// read once per manager instance rather than on every call.
        /// </summary>
        private UserconfigNameEntity userconfig = new UserconfigNameEntity();

        public BillCodeManager(IDbContextFactory factory, ITelriDorSession session, ILogger log, ICacheDefineManager cache)
        {
            logger = log;
            cacheManager = cache;
            this.dbFactory = factory;
            userconfig = cacheManager.UserConfig(session);
        }






        /// <summary>
        /// 不再判断是否启用了启用单据编号自动生成
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public string AlwaysGetBillCode(GetBillCodeEntity entity)
        {
            // A null entity, or a bill type of zero or below, yields an empty code without
            // touching the database.
            if (entity == null) return string.Empty;

            if (entity.BillType <= 0)
            {
                return string.Empty;
            }

            // IfAutoBillCode opens its own connection, even when reached from the transactional
            // overload.
            if (IfAutoBillCode((int)entity.BillType))
            {
                #region 获取仓库，车间的默认值

                // Modifies the caller's entity: a missing stock name is filled only when the
                // operator can see exactly one stock, and zero or several stocks leave it empty.
                if (string.IsNullOrEmpty(entity.KFullName))
                {
                    var kids = QueryStock();
                    if (kids != null && kids.Count == 1)
                    {
                        entity.KFullName = kids[0].Kfullname;
                    }
                }

                // The workshop name follows the same rule, using the operator's visible workshops.
                if (string.IsNullOrEmpty(entity.WFullName))
                {
                    var dtos = QueryWtype();
                    if (dtos != null && dtos.Count == 1)
                    {
                        entity.WFullName = dtos[0].Wfullname;
                    }
                }

                #endregion

                var billCode = getBillCode(entity);

                return billCode;
            }
            else
            {
                // Without a configurable rule only the bill type, date, SID, BillNumberID, maker
                // name and seed flag come from the caller; stock, workshop and the other names are
                // not passed on.
                GetBillCodeEntity model = new GetBillCodeEntity();
                model.BillType = entity.BillType;
                // The current month and day numbers fill the @Month and @Day slots without
                // padding, so month 3 and day 9 are sent as "3" and "9".
                model.EFullName = Convert.ToString(System.DateTime.Now.Month);
                model.KFullName = Convert.ToString(System.DateTime.Now.Day);
                model.BillDate = entity.BillDate;
                model.SID = entity.SID;
                model.BillNumberID = entity.BillNumberID;
                model.DFullName = "";

                model.MakerName = entity.MakerName;

                model.NeedUpdateCodeSeed = entity.NeedUpdateCodeSeed;

                model.DealBFullName = "";
                model.WFullName = "";

                return getBillCode(model);
            }
        }


        /// <summary>
        /// 事务内始终获取编号
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public string AlwaysGetBillCode(GetBillCodeEntity entity, IDbContext db)
        {
            if (entity == null) return string.Empty;

            if (entity.BillType <= 0)
            {
                return string.Empty;
            }

            // The flow matches the overload without a context, except that the code procedure runs
            // on db within its transaction; the rule, stock and workshop lookups still open
            // separate connections.
            if (IfAutoBillCode((int)entity.BillType))
            {
                #region 获取仓库，车间的默认值

                if (string.IsNullOrEmpty(entity.KFullName))
                {
                    var kids = QueryStock();
                    if (kids != null && kids.Count == 1)
                    {
                        entity.KFullName = kids[0].Kfullname;
                    }
                }

                if (string.IsNullOrEmpty(entity.WFullName))
                {
                    var dtos = QueryWtype();
                    if (dtos != null && dtos.Count == 1)
                    {
                        entity.WFullName = dtos[0].Wfullname;
                    }
                }

                #endregion

                var billCode = getBillCode(entity, db);//获取

                return billCode;
            }
            else
            {
                GetBillCodeEntity model = new GetBillCodeEntity();
                model.BillType = entity.BillType;
                model.EFullName = Convert.ToString(System.DateTime.Now.Month);
                model.KFullName = Convert.ToString(System.DateTime.Now.Day);
                model.BillDate = entity.BillDate;
                model.SID = entity.SID;
                model.BillNumberID = entity.BillNumberID;
                model.DFullName = "";

                model.MakerName = entity.MakerName;

                model.NeedUpdateCodeSeed = entity.NeedUpdateCodeSeed;

                model.DealBFullName = "";

                return getBillCode(model, db);
            }
        }


        /// <summary>
        /// Always==false,才获取编号
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public string GetBillCode(GetBillCodeEntity entity)
        {
            if (entity == null) return string.Empty;

            if (entity.BillType <= 0)
            {
                return string.Empty;
            }

            // When the cached config turns bill codes off, no code is generated; AlwaysGetBillCode
            // skips this check.
            if (userconfig.IfBillCode == false) return string.Empty;

            var result = AlwaysGetBillCode(entity);

            return result;
        }


        /// <summary>
        /// Always==false,才获取编号
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public string GetBillCode(GetBillCodeEntity entity, IDbContext db)
        {
            if (entity == null) return string.Empty;

            if (entity.BillType <= 0)
            {
                return string.Empty;
            }


            if (userconfig.IfBillCode == false) return string.Empty;

            var result = AlwaysGetBillCode(entity, db);

            return result;
        }


        #region 执行获取编号

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private string getBillCode(GetBillCodeEntity entity)
        {
            var parm = new SqlDbParameters();
            // @BCode is an output parameter that is read back after the procedure runs; the
            // returned rows are not used.
            parm.Add("@BCode", string.Empty, DbType.String, ParameterDirection.Output);
            parm.Add("@BType", entity.BillType);
            parm.Add("@Month", entity.EFullName);
            parm.Add("@Day", entity.KFullName);

            parm.Add("@BillDate", entity.BillDate);

            //传递0：转换业务编码为品名；
            //传递1：转换仓库编码为仓库名称；
            parm.Add("@BillFlag", entity.BillType.BillSettings(2));

            parm.Add("@sid", entity.SID);
            parm.Add("@DFullName", entity.DFullName);
            parm.Add("@CEFullName", entity.MakerName);

            parm.Add("@BillNumberId", entity.BillNumberID);

            parm.Add("@needUpdateCodeSeed", entity.NeedUpdateCodeSeed);

            parm.Add("@DealBFullName", entity.DealBFullName);

            parm.Add("@WFullName", entity.WFullName);

            // A fresh connection from dbFactory.Create() is used, so the procedure runs outside
            // any transaction the caller holds.
            using (var conn = dbFactory.Create())
            {

                var result = conn.Query("Gp_GetBillCode", parm, commandType: CommandType.StoredProcedure); //存储过程中会进行单据编号记录，将替换的单据编号，替换占位符

                var code = parm.Get<string>("@BCode");

                // A null output becomes "", so callers always receive a string.
                return code ?? "";
            }
        }


        /// <summary>
        /// 事务内，获取单据编号
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        private string getBillCode(GetBillCodeEntity entity,IDbContext db)
        {
            var parm = new SqlDbParameters();
            parm.Add("@BCode", string.Empty, DbType.String, ParameterDirection.Output);
            parm.Add("@BType", entity.BillType);
            parm.Add("@Month", entity.EFullName);
            parm.Add("@Day", entity.KFullName);

            parm.Add("@BillDate", entity.BillDate);

            //传递0：转换业务编码为品名；
            //传递1：转换仓库编码为仓库名称；

            parm.Add("@BillFlag", entity.BillType.BillSettings(2));

            parm.Add("@sid", entity.SID);
            parm.Add("@DFullName", entity.DFullName);
            parm.Add("@CEFullName", entity.MakerName);

            parm.Add("@BillNumberId", entity.BillNumberID);


            parm.Add("@needUpdateCodeSeed", entity.NeedUpdateCodeSeed);

            parm.Add("@DealBFullName", entity.DealBFullName);

            parm.Add("@WFullName", entity.WFullName);


            // Runs on the caller's connection and transaction, so whatever the procedure records
            // is committed or rolled back together with the caller's work.
            var result = db.Query("Gp_GetBillCode", parm, db.Transaction, commandType: CommandType.StoredProcedure); //存储过程中会进行单据编号记录，将替换的单据编号，替换占位符

            var code = parm.Get<string>("@BCode");

            return code ?? "";
        }

        #endregion


        #region 编号信息获取


        /// <summary>
        /// 取默认仓库
        /// </summary>
        /// <returns></returns>
        public List<StockDto> QueryStock()
        {
            // Lists the stocks returned by F_GetManDetailKType for the session EID, skipping
            // deleted rows and rows whose typeid is '00000'; AlwaysGetBillCode uses the list only
            // when exactly one row comes back.
            string sql = @"select k.kid,k.fullname as Kfullname from dbo.F_GetManDetailKType(@OperatorId) f inner join bas_stock k on f.kid=k.kid where k.typeid != '00000' and k.deleted=0";
            var parm = new SqlDbParameters();
            parm.Add("@OperatorId", SessionManager.EID);

            using (var conn = dbFactory.Create())
            {
                return conn.Query<StockDto>(sql, parm).ToList();
            }
        }

        /// <summary>
        /// 车间
        /// </summary>
        /// <returns></returns>
        public List<WorkShopDto> QueryWtype()
        {
            // The workshop query has the same shape, built on F_GetManDetailwType and
            // Bas_Workshop.
            string sql = @" select k.WID,k.fullname as Wfullname from dbo.F_GetManDetailwType(@OperatorId) f inner join Bas_Workshop k on f.WID = k.WID where k.typeid != '00000' and k.deleted = 0";
            var parm = new SqlDbParameters();
            parm.Add("@OperatorId",SessionManager.EID);

            using (var conn = dbFactory.Create())
            {
                return conn.Query<WorkShopDto>(sql, parm).ToList();
            }
        }
        #endregion


        #region 可配置编码格式信息

        /// <summary>
        /// 判断是否是可配置编码格式
        /// </summary>
        /// <returns></returns>
        private bool IfAutoBillCode(int billType)
        {
            using (var db = dbFactory.Create())
            {
                // The rule counts as enabled only when the BillCodeConfig setting has the value
                // "1" and Sys_CodeConfig holds a row for this bill type; a missing setting returns
                // false before the second query runs.
                var value = db.Query(@"SELECT TOP 1 value FROM Sys_Userconfig WHERE ConfigName='BillCodeConfig'").FirstOrDefault();

                if (value == null)
                {
                    return false;
                }

                var codeconfig = db.Query(@"SELECT TOP 1 * FROM Sys_CodeConfig WHERE BillType=@billType", new { billType = billType }).ToList();
                if (codeconfig.Count != 0 && value.value == "1") //启用了可配编号规则
                {
                    return true;
                }

                return false;
            }
        }


        #endregion


        #region 保存订制格式的单据编号种子

        /// <summary>
        /// 保存订制单据编号
        /// </summary>
        /// <param name="entity"></param>
        public void SaveSeed(SaveSeedEntity entity)
        {
            if (entity == null) return;

            // A BillNumberID of -1 saves nothing and returns without error.
            if (entity.BillNumberID == -1L) return;
            try
            {
                var parm = new SqlDbParameters();
                parm.Add("@intBillNumberID", entity.BillNumberID);
                parm.Add("@dBillDate", entity.BillDate);
                parm.Add("@intBillType", entity.BillType.ToInt());
                parm.Add("@strBillCode", entity.BillCode);

                // Runs inside the entity context's transaction, so the seed follows that
                // transaction's commit or rollback.
                entity.dbContext.Execute("GP_SaveBillCode_Seed", parm, entity.dbContext.Transaction, null, CommandType.StoredProcedure);

            }
            catch (Exception ex)
            {
                // Any error is logged and then replaced by a BillHandleResultException with a
                // fixed message, so the caller sees a bill-handling failure instead of the raw
                // exception.
                logger.Error(ex);

                throw new Web.Core.Billings.Exceptions.BillHandleResultException("单据编号种子数生成失败！");
            }
        }

        #endregion

    }
}
