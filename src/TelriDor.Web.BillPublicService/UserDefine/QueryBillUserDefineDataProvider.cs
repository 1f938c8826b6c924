/*
 * Reads user-defined ("ud1" to "ud33") field values for bills and fee accounts and copies them
 * onto caller entities. Public methods first resolve a config module id or a table name for the
 * bill type, then load a selector configuration listing which ud columns hold ids that point into
 * lookup tables. The GenDetailsSql, GenFeeAccountsSql and GetIndexSql builders turn that
 * configuration into one SELECT, adding a display-name subquery per selector column before the raw
 * ud columns, and the query runs on a context resolved from the IoC container. The binders then
 * push the loaded values onto index, detail or fee account entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.FeeAccount;

namespace TelriDor.Web.BillPublicService.UserDefine
{
    public partial class QueryBillUserDefineDataProvider
    {
        /// <summary>
        /// Prefix for the alias of each looked-up display-name column, followed by the lower-cased
        /// ud column name, such as billdiyfullname_ud26 for a column named Ud26.
        /// </summary>
        private const string displayNameKey = "billdiyfullname_";
        /// <summary>
        /// Prefix for the raw value aliases billdiy_ud1 to billdiy_ud33 that every generated query
        /// selects.
        /// </summary>
        private const string diyKey = "billdiy";

        public QueryBillUserDefineDataProvider()
        {
        }
        #region public

        /// <summary>
        /// Shortcut that binds using the default config module lookup by passing a null delegate to
        /// the full overload.
        /// </summary>
        public void UserDefineIndexDataBind<T>(QueryBillSelectorIndexDto queryParams, T entity) where T : IBillUserDefineIndexAgreeOn
        {
            UserDefineIndexDataBind<T>(queryParams, entity, null);

        }

        /// <summary>
        /// Finds the config module for the bill, then binds index data and the related base info
        /// onto the entity. When configModuleAction is given, its result replaces the
        /// BillConfigMoudleProvider lookup completely. Each early return leaves the entity
        /// untouched: no modules for the bill type, no module with DetailPart 0, a null delegate
        /// result, or a blank ConfigModuleID.
        /// </summary>
        public void UserDefineIndexDataBind<T>(QueryBillSelectorIndexDto queryParams, T entity, Func<QueryBillSelectorIndexDto, ConfigMoudleEntity> configModuleAction = null)
            where T : IBillUserDefineIndexAgreeOn
        {
            ConfigMoudleEntity result = null;
            if (configModuleAction != null)
            {
                result = configModuleAction(queryParams);
            }
            else
            {
                // Of the modules found for the bill type, only the first with DetailPart 0 is
                // used. A bill type with modules only for other DetailPart values ends with result
                // null and returns below.
                var list = BillConfigMoudleProvider.GetConfigModuleId(queryParams.BillType);
                if (list.Count <= 0) return;
                result = list.Where(item => item.DetailPart == 0).FirstOrDefault();
            }

            if (result == null) return;

            var configModuleId = result.ConfigModuleID;

            if (configModuleId.IsNullOrWhiteSpace()) return;

            // Index values are bound before the relative base info is built, and both calls get
            // the same configModuleId.
            SetUserDefineIndexDataBinder(queryParams, configModuleId, entity);

            // Copies the bill's identifying ids from the query onto a new dto. DetailPart is fixed
            // at 0 to match the module chosen above.
            var relativeInfoDto = new QueryRelativeBaseInfoDto();
            relativeInfoDto.BId = queryParams.BId;
            relativeInfoDto.BillnumberId = queryParams.BillNumberId;
            relativeInfoDto.BillType = queryParams.BillType;
            relativeInfoDto.ConfigModuleID = configModuleId;
            relativeInfoDto.DealBId = queryParams.DealBId;
            relativeInfoDto.DetailPart = 0;
            relativeInfoDto.DId = queryParams.DId;
            relativeInfoDto.EId = queryParams.EId;
            relativeInfoDto.KId = queryParams.KId;

            SetUserDefineIndexRelativeBaseInfo<T>(relativeInfoDto, entity);
        }
               
        /// <summary>
        /// Forwards to the four-argument overload with a null BillUserDefineEntity. The cast is
        /// needed so overload resolution picks the overload whose fourth parameter has that type. A
        /// call with only two arguments binds to the two-parameter overload below rather than this
        /// one, because C# prefers a candidate with no omitted optional parameters. So a
        /// two-argument call passes -1 for InOrOut, not the default 0.
        /// </summary>
        public void SetUserDefineDetailsDataBinder<T>(IList<BillUserDefineEntity> getUserDefineEntity, T detailBillEntity, int InOrOut = 0) where T : IBillUserDefineDetailsAgreeOn
        {
            SetUserDefineDetailsDataBinder(getUserDefineEntity, detailBillEntity, InOrOut, (BillUserDefineEntity)null);
        }

        /// <summary>
        /// Copies one fee account's user-defined values from the loaded rows onto the entity. The
        /// row is matched by FeeAccountID, and the first match wins if there are duplicates. A null
        /// entity or no matching row leaves the entity unchanged.
        /// </summary>
        public void SetUserDefineFeeAccountsDataBinder(IList<UserDefineFeeAccountEntity> getUserDefineEntity, FeeAccountEntity detailBillEntity)
        {
            if (detailBillEntity == null) return;
            UserDefineFeeAccountEntity findItems = null;
            findItems = getUserDefineEntity.Where(r => r.FeeAccountID == detailBillEntity.FeeAccountID).FirstOrDefault();

            if (findItems == null) return;
            // ud1 to ud31 are copied as loaded. Only ud26 to ud31 have display-name counterparts
            // copied below.
            detailBillEntity.BillDIY_Ud1 = findItems.BillDIY_Ud1;
            detailBillEntity.BillDIY_Ud2 = findItems.BillDIY_Ud2;
            detailBillEntity.BillDIY_Ud3 = findItems.BillDIY_Ud3;
            detailBillEntity.BillDIY_Ud4 = findItems.BillDIY_Ud4;
            detailBillEntity.BillDIY_Ud5 = findItems.BillDIY_Ud5;
            detailBillEntity.BillDIY_Ud6 = findItems.BillDIY_Ud6;
            detailBillEntity.BillDIY_Ud7 = findItems.BillDIY_Ud7;
            detailBillEntity.BillDIY_Ud8 = findItems.BillDIY_Ud8;
            detailBillEntity.BillDIY_Ud9 = findItems.BillDIY_Ud9;
            detailBillEntity.BillDIY_Ud10 = findItems.BillDIY_Ud10;
            detailBillEntity.BillDIY_Ud11 = findItems.BillDIY_Ud11;
            detailBillEntity.BillDIY_Ud12 = findItems.BillDIY_Ud12;
            detailBillEntity.BillDIY_Ud13 = findItems.BillDIY_Ud13;
            detailBillEntity.BillDIY_Ud14 = findItems.BillDIY_Ud14;
            detailBillEntity.BillDIY_Ud15 = findItems.BillDIY_Ud15;
            detailBillEntity.BillDIY_Ud16 = findItems.BillDIY_Ud16;
            detailBillEntity.BillDIY_Ud17 = findItems.BillDIY_Ud17;
            detailBillEntity.BillDIY_Ud18 = findItems.BillDIY_Ud18;
            detailBillEntity.BillDIY_Ud19 = findItems.BillDIY_Ud19;
            detailBillEntity.BillDIY_Ud20 = findItems.BillDIY_Ud20;
            detailBillEntity.BillDIY_Ud21 = findItems.BillDIY_Ud21;
            detailBillEntity.BillDIY_Ud22 = findItems.BillDIY_Ud22;
            detailBillEntity.BillDIY_Ud23 = findItems.BillDIY_Ud23;
            detailBillEntity.BillDIY_Ud24 = findItems.BillDIY_Ud24;
            detailBillEntity.BillDIY_Ud25 = findItems.BillDIY_Ud25;
            detailBillEntity.BillDIY_Ud26 = findItems.BillDIY_Ud26;
            detailBillEntity.BillDIY_Ud27 = findItems.BillDIY_Ud27;
            detailBillEntity.BillDIY_Ud28 = findItems.BillDIY_Ud28;
            detailBillEntity.BillDIY_Ud29 = findItems.BillDIY_Ud29;
            detailBillEntity.BillDIY_Ud30 = findItems.BillDIY_Ud30;
            detailBillEntity.BillDIY_Ud31 = findItems.BillDIY_Ud31;
            detailBillEntity.BillDIYFullname_Ud26 = findItems.BillDIYFullName_Ud26;
            detailBillEntity.BillDIYFullname_Ud27 = findItems.BillDIYFullName_Ud27;
            detailBillEntity.BillDIYFullname_Ud28 = findItems.BillDIYFullName_Ud28;
            detailBillEntity.BillDIYFullname_Ud29 = findItems.BillDIYFullName_Ud29;
            detailBillEntity.BillDIYFullname_Ud30 = findItems.BillDIYFullName_Ud30;
            detailBillEntity.BillDIYFullname_Ud31 = findItems.BillDIYFullName_Ud31;
            // ud32 is the only value reformatted on copy, through FormatDateCN.
            detailBillEntity.BillDIY_Ud32 = findItems.BillDIY_Ud32.FormatDateCN();
        }

        /// <summary>
        /// Two-argument form used per row by the list binder below. It passes -1 as InOrOut to the
        /// overload above.
        /// </summary>
        public void SetUserDefineDetailsDataBinder<T>(IList<BillUserDefineEntity> getUserDefineEntity, T detailBillEntity)
            where T : IBillUserDefineDetailsAgreeOn
        {
            SetUserDefineDetailsDataBinder<T>(getUserDefineEntity, detailBillEntity, -1);
        }

        /// <summary>
        /// Loads every detail row for the bill once, then binds each entity in the list against
        /// that same result. If nothing is found or no detail table maps to the bill type, the list
        /// is left unchanged.
        /// </summary>
        public void SetUserDefineDetailsDataBinder<T>(QueryBillUserDefineDetailsDto queryParams, List<T> detailsList) where T : IBillUserDefineDetailsAgreeOn
        {
            var getDetails = GetDetailsData(queryParams);
            if (getDetails == null || getDetails.Count <= 0) return;
            detailsList.ForEach(entity => { SetUserDefineDetailsDataBinder<T>(getDetails, entity); });
        }

        /// <summary>
        /// Returns the bill's index row mapped to T, or default(T) when no DetailPart 0 module
        /// exists for the bill type or its ConfigModuleID is blank. The selector columns come from
        /// that module's configuration, not from the all-types configuration the detail queries
        /// use.
        /// </summary>
        public T GetIndexDataDto<T>(QueryBillSelectorIndexDto queryParams) where T : IBillUserDefineIndexAgreeOn
        {
            ConfigMoudleEntity findConfig = null;

            IList<ConfigMoudleEntity> list = BillConfigMoudleProvider.GetConfigModuleId(queryParams.BillType);
            if (list.Count <= 0) return default(T);

            findConfig = list.Where(item => item.DetailPart == 0).FirstOrDefault();

            if (findConfig == null) return default(T);

            string configModuleId = findConfig.ConfigModuleID;

            if (configModuleId.IsNullOrWhiteSpace()) return default(T);

            var queryDefineSelector = QueryUserDefine_SelectorConfig(configModuleId);
            var resultSet = GetIndexData<T>(queryParams, queryDefineSelector);
            return resultSet;
        }

        /// <summary>
        /// Same as the next overload, but the caller names the table. It uses the GenDetailsSql
        /// overload that takes tbName. That overload's WHERE only folds bill type 108 into 111 and
        /// selects ud32 unconverted. A blank tbName yields an empty list without touching the
        /// database.
        /// </summary>
        public IList<BillUserDefineEntity> GetDetailsData(QueryBillUserDefineDetailsDto dto, string tbName)
        {
            if (tbName.IsNullOrWhiteSpace()) return new List<BillUserDefineEntity>();

            var queryDefineSelector = QueryUserDefineConfig_All();

            string sql = GenDetailsSql(dto, queryDefineSelector, tbName);

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", dto.BillNumberId);
            param.Add("@billtype", dto.BillType);

            // Null Ids counts as no filter. @ids is added only when the list is non-empty, which
            // is the same condition under which GenDetailsSql emits the join that reads @ids.
            // Example: Ids [4, 9] gives @ids "4,9".
            var listIDs = dto.Ids ?? new List<int>();
            if (listIDs.Count > 0)
            {
                string ids = string.Join(",", dto.Ids);
                param.Add("@ids", ids);
            }

            // A new context is created for this call and disposed when the using block ends, so
            // the returned list is fully materialized by ToList first.
            using (var dapper = IocInstance.Resolve<IDbContextFactory>(Const.IocDataResolveKey).Create())
            {
                var result = dapper.Query<BillUserDefineEntity>(sql, param);
                return result.ToList();
            }
        }

        /// <summary>
        /// Loads detail user-defined rows for the bill, looking up the table from the bill type. An
        /// unmapped bill type returns an empty list. GenDetailsSql repeats the same table lookup
        /// itself.
        /// </summary>
        public IList<BillUserDefineEntity> GetDetailsData(QueryBillUserDefineDetailsDto dto)
        {
            string tbName = BillTypeOfTable.GetUserDefineDetailTable(dto.BillType);
            if (tbName.IsNullOrWhiteSpace()) return new List<BillUserDefineEntity>();

            var queryDefineSelector = QueryUserDefineConfig_All();

            string sql = GenDetailsSql(dto, queryDefineSelector);

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", dto.BillNumberId);
            param.Add("@billtype", dto.BillType);

            var listIDs = dto.Ids ?? new List<int>();
            if (listIDs.Count > 0)
            {
                string ids = string.Join(",", dto.Ids);
                param.Add("@ids", ids);
            }

            using (var dapper = IocInstance.Resolve<IDbContextFactory>(Const.IocDataResolveKey).Create())
            {
                var result = dapper.Query<BillUserDefineEntity>(sql, param);
                return result.ToList();
            }
        }

        /// <summary>
        /// Like GetDetailsData, but maps rows straight onto T. Note that an unmapped bill type
        /// returns null here instead of an empty list.
        /// </summary>
        public IList<T> GetDetailsDataDto<T>(QueryBillUserDefineDetailsDto dto) where T : IBillUserDefineDetailsEntityAgreeOn
        {
            string tbName = BillTypeOfTable.GetUserDefineDetailTable(dto.BillType);
            if (tbName.IsNullOrWhiteSpace()) return null;

            var queryDefineSelector = QueryUserDefineConfig_All();

            string sql = GenDetailsSql(dto, queryDefineSelector);

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", dto.BillNumberId);
            param.Add("@billtype", dto.BillType);

            var listIDs = dto.Ids ?? new List<int>();
            if (listIDs.Count > 0)
            {
                string ids = string.Join(",", dto.Ids);
                param.Add("@ids", ids);
            }

            using (var dapper = IocInstance.Resolve<IDbContextFactory>(Const.IocDataResolveKey).Create())
            {
                var result = dapper.Query<T>(sql, param);
                return result.ToList();
            }
        }
        /// <summary>
        /// 获取费用账户用户自定义
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public IList<UserDefineFeeAccountEntity> GetFeeAccountsData(QueryBillUserDefineDetailsDto dto)
        {
            // Every selector data type gets a display-name column in this query, because the
            // all-types configuration forces isDisplay to 1.
            var queryDefineSelector = QueryUserDefineConfig_All();

            // A single bill number is turned into text. Since that text is never empty,
            // GenFeeAccountsSql always adds the bill-number join for this path.
            string sql = GenFeeAccountsSql(dto.BillNumberId.ToString(), dto.BillType, queryDefineSelector);

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", dto.BillNumberId.ToString());
            param.Add("@billtype", dto.BillType);

            using (var dapper = IocInstance.Resolve<IDbContextFactory>(Const.IocDataResolveKey).Create())
            {
                var result = dapper.Query<UserDefineFeeAccountEntity>(sql, param);
                return result.ToList();
            }
        }
        /// <summary>
        /// 获取费用账户用户自定义
        /// </summary>
        /// <param name="BillNumberIdList"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        public IList<UserDefineFeeAccountEntity> GetUserDefineFeeAccountsData(List<long> BillNumberIdList,BillType BillType)
        {
            var queryDefineSelector = QueryUserDefineConfig_All();

            // Example: [12, 15] becomes "12,15". An empty list gives an empty string, and
            // GenFeeAccountsSql then omits the join, so rows for every bill number of that bill
            // type come back.
            string BillNumberIds = string.Join(",", BillNumberIdList);

            string sql = GenFeeAccountsSql(BillNumberIds, BillType, queryDefineSelector);

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", BillNumberIds);
            param.Add("@billtype", BillType);

            using (var dapper = IocInstance.Resolve<IDbContextFactory>(Const.IocDataResolveKey).Create())
            {
                var result = dapper.Query<UserDefineFeeAccountEntity>(sql, param);
                return result.ToList();
            }
        }
        /// <summary>
        /// Transactional variant: both the selector configuration and the detail rows are read
        /// through the caller's context, which this method neither creates nor disposes.
        /// </summary>
        public IList<BillUserDefineEntity> GetDetailsDataList(QueryBillUserDefineDetailsDto dto, IDbContext conn)
        {
            string tbName = BillTypeOfTable.GetUserDefineDetailTable(dto.BillType);

            if (tbName.IsNullOrWhiteSpace()) return new List<BillUserDefineEntity>();

            var queryDefineSelector = QueryUserDefineConfig_All(conn);

            string sql = GenDetailsSql(dto, queryDefineSelector);

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", dto.BillNumberId);
            param.Add("@billtype", dto.BillType);

            var listIDs = dto.Ids ?? new List<int>();
            if (listIDs.Count > 0)
            {
                string ids = string.Join(",", dto.Ids);
                param.Add("@ids", ids);
            }

            var result = conn.Query<BillUserDefineEntity>(sql, param);
            return result.ToList();
        }

        #endregion

        #region private
        /// <summary>
        /// Runs the index query and returns its first row, or null when the bill has no row. The
        /// table comes from BillTypeOfTable.GetUserdefineIndexTable inside GetIndexSql.
        /// </summary>
        private BillUserDefineEntity GetIndexData(QueryBillUserDefineDto dto, IList<UserDefineSelectorEntity> list)
        {

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", dto.BillNumberId);
            param.Add("@billtype", dto.BillType);
            string sql = string.Empty;

            sql = GetIndexSql(dto, list);

            using (var dapper = IocInstance.Resolve<IDbContextFactory>(Const.IocDataResolveKey).Create())
            {
                var result = dapper.Query<BillUserDefineEntity>(sql, param);
                return result.FirstOrDefault();
            }
        }

        /// <summary>
        /// Generic form of the method above. It maps the first row onto T and returns default(T)
        /// when there are no rows.
        /// </summary>
        private T GetIndexData<T>(QueryBillUserDefineDto dto, IList<UserDefineSelectorEntity> list)
            where T : IBillUserDefineIndexAgreeOn
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@billnumberid", dto.BillNumberId);
            param.Add("@billtype", dto.BillType);
            string sql = string.Empty;

            sql = GetIndexSql(dto, list);

            using (var dapper = IocInstance.Resolve<IDbContextFactory>(Const.IocDataResolveKey).Create())
            {
                var result = dapper.Query<T>(sql, param);
                return result.FirstOrDefault();
            }
        }

        /// <summary>
        /// 明细billUserDefine，inorout字段，有数据的时传值
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="defineConfig"></param>
        /// <returns></returns>
        private string GenDetailsSql(QueryBillUserDefineDetailsDto dto, IList<UserDefineSelectorEntity> defineConfig)
        {
            // The table is looked up from the bill type. A bill type with no table returns an
            // empty string before any SQL is built.
            string tbName = BillTypeOfTable.GetUserDefineDetailTable(dto.BillType);
            if (tbName.IsNullOrWhiteSpace()) return string.Empty;

            var sb = new StringBuilder();
            // Fixed key columns come first. Every other selected column is added with a leading
            // comma so it can follow them.
            sb.AppendLine(" SELECT billnumberid,billtype,id,inorout");
            StringBuilder displaySb = new StringBuilder();

            foreach (var item in defineConfig)
            {
                UserDefineWithSelectorType enumType;
                // A selector whose DataTypeEngName does not parse as a UserDefineWithSelectorType
                // adds no display-name column for that ud column.
                if (!Enum.TryParse<UserDefineWithSelectorType>(item.DataTypeEngName, out enumType))
                {
                    continue;
                }
                // EnumText is used as the lookup table name and EnumExplain as that table's key
                // column in the subquery below. A blank EnumExplain skips the selector.
                var desc = EnumDescriptionAttribute.GetField(enumType);
                var enumText = desc.EnumText;
                var enumExplain = desc.EnumExplain;
                if (tbName.IsNullOrWhiteSpace() || enumExplain.IsNullOrWhiteSpace())
                {
                    continue;
                }
                // Display columns get a subquery returning the first matching fullname, or an
                // empty string when the stored id is 0 or negative. Example: column Ud26 becomes
                // "( CASE WHEN Ud26 <=0 THEN '' ELSE (SELECT top 1 child.fullname FROM <EnumText>
                // child WHERE child.<EnumExplain>=ud.Ud26) END ) AS billdiyfullname_ud26".
                if (item.IsDisplay == 1)
                {
                    sb.AppendLine($",( CASE WHEN  {item.UserDefineColumnName} <=0 THEN '' ELSE ");
                    sb.AppendLine($" (SELECT top 1 child.fullname FROM {enumText}  child WHERE  child.{enumExplain}=ud.{item.UserDefineColumnName} )  END  ) AS {displayNameKey}{item.UserDefineColumnName.ToLower()}");
                }
                else
                {
                    // Non-display selectors still get an empty-string column under the same alias,
                    // so the result shape does not depend on IsDisplay.
                    sb.AppendLine($",'' AS {displayNameKey}{item.UserDefineColumnName.ToLower()}");
                }
            }


            // The raw ud columns follow all display-name columns. Aliases match, ignoring case,
            // the BillDIY_UdN properties copied in SetUserDefineFeeAccountsDataBinder. In this
            // builder only, ud32 is converted with SQL Server style 20, giving text like
            // yyyy-mm-dd hh:mi:ss.
            sb.Append($@"             ,ud.ud1 as {diyKey}_ud1
                                                  ,ud.ud2 as {diyKey}_ud2
                                                  ,ud.ud3 as {diyKey}_ud3
                                                  ,ud.ud4 as {diyKey}_ud4
                                                  ,ud.ud5 as {diyKey}_ud5
                                                  ,ud.ud6 as {diyKey}_ud6
                                                  ,ud.ud7 as {diyKey}_ud7
                                                  ,ud.ud8 as {diyKey}_ud8
                                                  ,ud.ud9 as {diyKey}_ud9
                                                  ,ud.ud10 as {diyKey}_ud10
                                                  ,ud.ud11 as {diyKey}_ud11
                                                  ,ud.ud12 as {diyKey}_ud12
                                                  ,ud.ud13 as {diyKey}_ud13
                                                  ,ud.ud14 as {diyKey}_ud14
                                                  ,ud.ud15 as {diyKey}_ud15
                                                  ,ud.ud16 as {diyKey}_ud16
                                                  ,ud.ud17 as {diyKey}_ud17
                                                  ,ud.ud18 as {diyKey}_ud18
                                                  ,ud.ud19 as {diyKey}_ud19
                                                  ,ud.ud20 as {diyKey}_ud20
                                                  ,ud.ud21 as {diyKey}_ud21
                                                  ,ud.ud22 as {diyKey}_ud22
                                                  ,ud.ud23 as {diyKey}_ud23
                                                  ,ud.ud24 as {diyKey}_ud24
                                                  ,ud.ud25 as {diyKey}_ud25
                                                  ,ud.ud26 as {diyKey}_ud26
                                                  ,ud.ud27 as {diyKey}_ud27
                                                  ,ud.ud28 as {diyKey}_ud28
                                                  ,ud.ud29 as {diyKey}_ud29
                                                  ,ud.ud30 as {diyKey}_ud30
                                                  ,ud.ud31 as {diyKey}_ud31
                                                  --,ud.ud32 as {diyKey}_ud32
                                                  ,CONVERT(nvarchar,ud.ud32 ,20) as {diyKey}_ud32
                                                  ,ud.ud33 as {diyKey}_ud33
                                                FROM ");
            // The alias ud is the one referenced by the raw columns and by the display-name
            // subqueries built above.
            sb.Append($"{tbName}  ud");
            var listIDs = dto.Ids ?? new List<int>();
            int count = listIDs.Count;
            // The id join is added only when Ids is non-empty. This matches the condition under
            // which the public callers add @ids, so the parameter is always supplied when the join
            // uses it.
            if (count > 0)
            {
                sb.Append(" INNER JOIN  (SELECT A FROM F_Split(@ids,',') ) ids ON ud.id=ids.a ");
            }
            // Besides an exact bill type match, a query for 111 also returns rows stored as 108,
            // 730 also returns 728, and 830 also returns 828. Example: @billtype 730 returns rows
            // whose billtype is 730 or 728.
            sb.Append(" WHERE (ud.billtype=@billtype OR (@billtype=111 AND ud.billtype=108) OR (@billtype=730 AND ud.billtype=728) OR (@billtype=830 AND ud.billtype=828) )");
            // A BillNumberId of 0 or less adds no bill-number filter, so rows for every bill of
            // the matched types are returned.
            if (dto.BillNumberId > 0) sb.Append(" AND ud.billnumberid =@billnumberid ");

            return sb.ToString();
        }

        /// <summary>
        /// 明细billUserDefine，inorout字段，有数据的时传值，直接传表名
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="defineConfig"></param>
        /// <returns></returns>
        private string GenDetailsSql(QueryBillUserDefineDetailsDto dto, IList<UserDefineSelectorEntity> defineConfig, string tbName)
        {
            // Same builder as the overload above, but the caller supplies the table. Here ud32 is
            // selected without conversion, and the WHERE below folds only bill type 108 into 111.
            if (tbName.IsNullOrWhiteSpace()) return string.Empty;

            var sb = new StringBuilder();
            sb.AppendLine(" SELECT billnumberid,billtype,id,inorout");
            StringBuilder displaySb = new StringBuilder();

            foreach (var item in defineConfig)
            {
                UserDefineWithSelectorType enumType;
                // Unparseable data type names are skipped exactly as in the other overload.
                if (!Enum.TryParse<UserDefineWithSelectorType>(item.DataTypeEngName, out enumType))
                {
                    continue;
                }
                var desc = EnumDescriptionAttribute.GetField(enumType);
                var enumText = desc.EnumText;
                var enumExplain = desc.EnumExplain;
                if (tbName.IsNullOrWhiteSpace() || enumExplain.IsNullOrWhiteSpace())
                {
                    continue;
                }
                // Builds the same display-name subquery or empty placeholder as the table-lookup
                // overload.
                if (item.IsDisplay == 1)
                {
                    sb.AppendLine($",( CASE WHEN  {item.UserDefineColumnName} <=0 THEN '' ELSE ");
                    sb.AppendLine($" (SELECT top 1 child.fullname FROM {enumText}  child WHERE  child.{enumExplain}=ud.{item.UserDefineColumnName} )  END  ) AS {displayNameKey}{item.UserDefineColumnName.ToLower()}");
                }
                else
                {
                    sb.AppendLine($",'' AS {displayNameKey}{item.UserDefineColumnName.ToLower()}");
                }
            }


            sb.Append($@"             ,ud.ud1 as {diyKey}_ud1
                                                  ,ud.ud2 as {diyKey}_ud2
                                                  ,ud.ud3 as {diyKey}_ud3
                                                  ,ud.ud4 as {diyKey}_ud4
                                                  ,ud.ud5 as {diyKey}_ud5
                                                  ,ud.ud6 as {diyKey}_ud6
                                                  ,ud.ud7 as {diyKey}_ud7
                                                  ,ud.ud8 as {diyKey}_ud8
                                                  ,ud.ud9 as {diyKey}_ud9
                                                  ,ud.ud10 as {diyKey}_ud10
                                                  ,ud.ud11 as {diyKey}_ud11
                                                  ,ud.ud12 as {diyKey}_ud12
                                                  ,ud.ud13 as {diyKey}_ud13
                                                  ,ud.ud14 as {diyKey}_ud14
                                                  ,ud.ud15 as {diyKey}_ud15
                                                  ,ud.ud16 as {diyKey}_ud16
                                                  ,ud.ud17 as {diyKey}_ud17
                                                  ,ud.ud18 as {diyKey}_ud18
                                                  ,ud.ud19 as {diyKey}_ud19
                                                  ,ud.ud20 as {diyKey}_ud20
                                                  ,ud.ud21 as {diyKey}_ud21
                                                  ,ud.ud22 as {diyKey}_ud22
                                                  ,ud.ud23 as {diyKey}_ud23
                                                  ,ud.ud24 as {diyKey}_ud24
                                                  ,ud.ud25 as {diyKey}_ud25
                                                  ,ud.ud26 as {diyKey}_ud26
                                                  ,ud.ud27 as {diyKey}_ud27
                                                  ,ud.ud28 as {diyKey}_ud28
                                                  ,ud.ud29 as {diyKey}_ud29
                                                  ,ud.ud30 as {diyKey}_ud30
                                                  ,ud.ud31 as {diyKey}_ud31
                                                  ,ud.ud32 as {diyKey}_ud32
                                                  ,ud.ud33 as {diyKey}_ud33
                                                FROM ");
            // The caller-supplied table name is placed into the SQL text as given.
            sb.Append($"{tbName}  ud");
            var listIDs = dto.Ids ?? new List<int>();
            int count = listIDs.Count;
            if (count > 0)
            {
                sb.Append(" INNER JOIN  (SELECT A FROM F_Split(@ids,',') ) ids ON ud.id=ids.a ");
            }
            // Only the 111/108 pairing is applied here. A query for 730 or 830 matches just its
            // own bill type.
            sb.Append(" WHERE (ud.billtype=@billtype  OR   (@billtype=111 AND ud.billtype=108) ) ");
            if (dto.BillNumberId > 0) sb.Append(" AND ud.billnumberid =@billnumberid ");

            return sb.ToString();
        }

        /// <summary>
        /// 费用账户用户自定义
        /// </summary>
        /// <param name="BillNumberIds"></param>
        /// <param name="BillType"></param>
        /// <param name="defineConfig"></param>
        /// <returns></returns>
        private string GenFeeAccountsSql(string BillNumberIds, BillType BillType, IList<UserDefineSelectorEntity> defineConfig)
        {
            // The fee account table is fixed, so the blank-table check in the loop below can only
            // skip on a blank EnumExplain.
            string tbName = "Bill_FeeAccount_Userdefine";

            var sb = new StringBuilder();
            // feeaccountid is selected so rows can be matched to entities by FeeAccountID in
            // SetUserDefineFeeAccountsDataBinder.
            sb.AppendLine(" SELECT billnumberid,billtype,feeaccountid ");
            StringBuilder displaySb = new StringBuilder();

            foreach (var item in defineConfig)
            {
                UserDefineWithSelectorType enumType;
                if (!Enum.TryParse<UserDefineWithSelectorType>(item.DataTypeEngName, out enumType))
                {
                    continue;
                }
                var desc = EnumDescriptionAttribute.GetField(enumType);
                var enumText = desc.EnumText;
                var enumExplain = desc.EnumExplain;
                if (tbName.IsNullOrWhiteSpace() || enumExplain.IsNullOrWhiteSpace())
                {
                    continue;
                }
                // Uses the same display-name subquery and placeholder pattern as the detail
                // builders, with the same billdiyfullname_ aliases.
                if (item.IsDisplay == 1)
                {
                    sb.AppendLine($",( CASE WHEN  {item.UserDefineColumnName} <=0 THEN '' ELSE ");
                    sb.AppendLine($" (SELECT top 1 child.fullname FROM {enumText}  child WHERE  child.{enumExplain}=ud.{item.UserDefineColumnName} )  END  ) AS {displayNameKey}{item.UserDefineColumnName.ToLower()}");
                }
                else
                {
                    sb.AppendLine($",'' AS {displayNameKey}{item.UserDefineColumnName.ToLower()}");
                }
            }


            sb.Append($@"             ,ud.ud1 as {diyKey}_ud1
                                                  ,ud.ud2 as {diyKey}_ud2
                                                  ,ud.ud3 as {diyKey}_ud3
                                                  ,ud.ud4 as {diyKey}_ud4
                                                  ,ud.ud5 as {diyKey}_ud5
                                                  ,ud.ud6 as {diyKey}_ud6
                                                  ,ud.ud7 as {diyKey}_ud7
                                                  ,ud.ud8 as {diyKey}_ud8
                                                  ,ud.ud9 as {diyKey}_ud9
                                                  ,ud.ud10 as {diyKey}_ud10
                                                  ,ud.ud11 as {diyKey}_ud11
                                                  ,ud.ud12 as {diyKey}_ud12
                                                  ,ud.ud13 as {diyKey}_ud13
                                                  ,ud.ud14 as {diyKey}_ud14
                                                  ,ud.ud15 as {diyKey}_ud15
                                                  ,ud.ud16 as {diyKey}_ud16
                                                  ,ud.ud17 as {diyKey}_ud17
                                                  ,ud.ud18 as {diyKey}_ud18
                                                  ,ud.ud19 as {diyKey}_ud19
                                                  ,ud.ud20 as {diyKey}_ud20
                                                  ,ud.ud21 as {diyKey}_ud21
                                                  ,ud.ud22 as {diyKey}_ud22
                                                  ,ud.ud23 as {diyKey}_ud23
                                                  ,ud.ud24 as {diyKey}_ud24
                                                  ,ud.ud25 as {diyKey}_ud25
                                                  ,ud.ud26 as {diyKey}_ud26
                                                  ,ud.ud27 as {diyKey}_ud27
                                                  ,ud.ud28 as {diyKey}_ud28
                                                  ,ud.ud29 as {diyKey}_ud29
                                                  ,ud.ud30 as {diyKey}_ud30
                                                  ,ud.ud31 as {diyKey}_ud31
                                                  ,ud.ud32 as {diyKey}_ud32
                                                  ,ud.ud33 as {diyKey}_ud33
                                                FROM ");
            sb.Append($"{tbName}  ud");
            // The bill-number join is skipped for an empty string, which leaves only the bill type
            // filter below.
            if (!string.IsNullOrEmpty(BillNumberIds))
                sb.Append(" INNER JOIN (SELECT a FROM f_split(@BillNumberId,',') ) ids ON ud.BillNumberId=ids.a ");
            // There is no bill-number condition in the WHERE, so narrowing by bill number happens
            // only through the join above.
            sb.Append($" WHERE ud.billtype=@billtype");

            return sb.ToString();
        }
        /// <summary>
        /// Lists every selector data type with isDisplay forced to 1, so every such field gets a
        /// lookup column. Because of the LEFT JOIN, a type with no display-name row yields a null
        /// column name, and such a row is left out.
        /// </summary>
        private IList<UserDefineSelectorEntity> QueryUserDefineConfig_All()
        {
            string selectorSql = @"     SELECT   ufdt.DataTypeEngName
                                                    ,ufName.UserDefineColumnName
									                ,ufdt.DataTypeName
									                ,1 AS isDisplay
                                            FROM Sys_Column_UserDefine_DataType  ufdt
									        LEFT JOIN  Sys_Column_UserDefineDisplayName ufName ON ufdt.DataTypeID=ufName.DataTypeID
							           WHERE  ufdt.IsSelector=1 ";
            // Each call opens and disposes its own context. Callers that must stay on one
            // connection use the IDbContext overload instead.
            using (var dapper = IocInstance.Resolve<IDbContextFactory>(Const.IocDataResolveKey).Create())
            {
                var result = dapper.Query<UserDefineSelectorEntity>(selectorSql).Where(r => !r.UserDefineColumnName.IsNullOrWhiteSpace()).ToList() ?? new List<UserDefineSelectorEntity>();
                return result;
            }
        }

        /// <summary>
        /// Same configuration query as the overload above, but it runs on the caller's context,
        /// which is left open. GetDetailsDataList relies on this to read the configuration on the
        /// same connection as its detail rows.
        /// </summary>
        private IList<UserDefineSelectorEntity> QueryUserDefineConfig_All(IDbContext conn)
        {
            string selectorSql = @"     SELECT   ufdt.DataTypeEngName
                                                    ,ufName.UserDefineColumnName
									                ,ufdt.DataTypeName
									                ,1 AS isDisplay
                                            FROM Sys_Column_UserDefine_DataType  ufdt
									        LEFT JOIN  Sys_Column_UserDefineDisplayName ufName ON ufdt.DataTypeID=ufName.DataTypeID
							           WHERE  ufdt.IsSelector=1 ";
            // Rows with a blank column name are dropped for the same LEFT JOIN reason as the
            // parameterless overload.
            var result = conn.Query<UserDefineSelectorEntity>(selectorSql).Where(r => !r.UserDefineColumnName.IsNullOrWhiteSpace()).ToList() ?? new List<UserDefineSelectorEntity>();
            return result;
        }

        /// <summary>
        /// Loads the selector columns configured for one module, with IsDisplay as stored rather
        /// than forced. The display-name join also matches ColumnID, and only rows with
        /// FromColumnID 0 are kept. Rows without a display-name match come back with a null column
        /// name and are not filtered here. GetIndexSql skips them instead.
        /// </summary>
        private IList<UserDefineSelectorEntity> QueryUserDefine_SelectorConfig(string configModuleID)
        {
            string selectorSql = @"
                                    SELECT   ufName.UserDefineColumnName
									,ufdt.DataTypeEngName
									                ,ufdt.DataTypeName
									                ,uf.IsDisplay
                                            FROM Sys_Column_UserDefine_DataType  ufdt
									 INNER JOIN Sys_Column_UserDefine uf  ON uf.DataTypeID = ufdt.DataTypeID
									LEFT JOIN  Sys_Column_UserDefineDisplayName ufName ON ufdt.DataTypeID=ufName.DataTypeID and uf.ColumnID=ufName.ColumnID
									   WHERE  ufdt.IsSelector=1  AND  uf.ConfigModuleID = @ConfigModuleID AND uf.FromColumnID = 0 ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@ConfigModuleID", configModuleID);

            using (var dapper = IocInstance.Resolve<IDbContextFactory>(Const.IocDataResolveKey).Create())
            {
                var result = dapper.Query<UserDefineSelectorEntity>(selectorSql, param).ToList() ?? new List<UserDefineSelectorEntity>();
                return result;
            }
        }

        /// <summary>
        /// Builds the index query for one bill. Unlike the detail builders, each usable selector
        /// always gets a lookup column, whatever its IsDisplay value. A selector is skipped when
        /// its type name does not parse, its EnumExplain is blank, or its column name is blank.
        /// </summary>
        private string GetIndexSql(QueryBillUserDefineDto dto, IList<UserDefineSelectorEntity> defineConfig)
        {
            // The index table comes from GetUserdefineIndexTable, which is not the table lookup
            // used by the detail queries.
            string tbName = BillTypeOfTable.GetUserdefineIndexTable(dto.BillType);

            if (tbName.IsNullOrWhiteSpace()) return string.Empty;

            var sb = new StringBuilder();
            sb.AppendLine(" SELECT ud.billnumberid,ud.billtype");

            foreach (var item in defineConfig)
            {
                UserDefineWithSelectorType enumType;
                if (!Enum.TryParse<UserDefineWithSelectorType>(item.DataTypeEngName, out enumType))
                {
                    continue;
                }
                var desc = EnumDescriptionAttribute.GetField(enumType);
                var enumText = desc.EnumText;
                var enumExplain = desc.EnumExplain;
                if (tbName.IsNullOrWhiteSpace() || enumExplain.IsNullOrWhiteSpace() || item.UserDefineColumnName.IsNullOrWhiteSpace())
                {
                    continue;
                }
                // The first line of each lookup uses AppendLine and the second uses Append. The
                // next fragment begins with spaces and a comma, so the SQL stays well formed.
                sb.AppendLine($",( CASE WHEN  {item.UserDefineColumnName} <=0 THEN '' ELSE ");
                sb.Append($" (SELECT top 1 child.fullname FROM {enumText}  child WHERE  child.{enumExplain}=ud.{item.UserDefineColumnName} )  END ) AS {displayNameKey}{item.UserDefineColumnName.ToLower()}");

            }
            // ud32 is selected raw here, so its format depends on how the mapper handles the
            // column's type.
            sb.Append($@"             ,ud.ud1 as {diyKey}_ud1
                                                  ,ud.ud2 as {diyKey}_ud2
                                                  ,ud.ud3 as {diyKey}_ud3
                                                  ,ud.ud4 as {diyKey}_ud4
                                                  ,ud.ud5 as {diyKey}_ud5
                                                  ,ud.ud6 as {diyKey}_ud6
                                                  ,ud.ud7 as {diyKey}_ud7
                                                  ,ud.ud8 as {diyKey}_ud8
                                                  ,ud.ud9 as {diyKey}_ud9
                                                  ,ud.ud10 as {diyKey}_ud10
                                                  ,ud.ud11 as {diyKey}_ud11
                                                  ,ud.ud12 as {diyKey}_ud12
                                                  ,ud.ud13 as {diyKey}_ud13
                                                  ,ud.ud14 as {diyKey}_ud14
                                                  ,ud.ud15 as {diyKey}_ud15
                                                  ,ud.ud16 as {diyKey}_ud16
                                                  ,ud.ud17 as {diyKey}_ud17
                                                  ,ud.ud18 as {diyKey}_ud18
                                                  ,ud.ud19 as {diyKey}_ud19
                                                  ,ud.ud20 as {diyKey}_ud20
                                                  ,ud.ud21 as {diyKey}_ud21
                                                  ,ud.ud22 as {diyKey}_ud22
                                                  ,ud.ud23 as {diyKey}_ud23
                                                  ,ud.ud24 as {diyKey}_ud24
                                                  ,ud.ud25 as {diyKey}_ud25
                                                  ,ud.ud26 as {diyKey}_ud26
                                                  ,ud.ud27 as {diyKey}_ud27
                                                  ,ud.ud28 as {diyKey}_ud28
                                                  ,ud.ud29 as {diyKey}_ud29
                                                  ,ud.ud30 as {diyKey}_ud30
                                                  ,ud.ud31 as {diyKey}_ud31
                                                  ,ud.ud32 as {diyKey}_ud32
                                                  ,ud.ud33 as {diyKey}_ud33
                                                FROM ");
            // Both @billnumberid and @billtype are required. GetIndexData supplies them, and
            // FirstOrDefault keeps one row even if several match.
            sb.Append($"{tbName}  ud");
            sb.Append(" WHERE ud.billnumberid =@billnumberid AND ud.billtype=@billtype");
            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Returns the detail table name from BillNamesSettings, which is a different source from
        /// the BillTypeOfTable lookup the query methods above use.
        /// </summary>
        private string GetUserDefineDetailsTable(BillType billtype)
        {
            return BillNamesSettings.GetUserDefineDetailTable(billtype);
        }
    }
}
