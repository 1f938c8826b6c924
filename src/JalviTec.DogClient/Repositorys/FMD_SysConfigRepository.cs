/*
 * Reads FMD_SysConfig key/value rows through a SqlSugar-backed base repository. Query loads every
 * row, or the rows matching one key, into a dictionary keyed by ToLowerTrim of ConfigKey, and
 * QueryItem looks up one key there, falling back to an empty entity. TryOutMode and
 * QueryWithProductType read values through QueryItem. GetMasterConfig instead pivots three keys
 * into one SysConfigDto with a single SQL query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.Standard.Extensions;
using JalviTec.Standard.Logs;

namespace JalviTec.DogClient.Repositorys
{
    /// <summary>
    /// 软狗配置信息表
    /// </summary>
    internal class FMD_SysConfigRepository : BaseRepository<Entitys.FMD_SysConfigEntity>
    {
        public FMD_SysConfigRepository(SqlSugar.ISqlSugarClient context) : base(context)
        {
        }

        #region 扩展方法

        /// <summary>
        /// 检查是否为试用模式
        /// </summary>
        public int TryOutMode()
        {
            string trialModeConfigKey = "TryOutMode";
            // When the key is missing, QueryItem returns an empty entity, so ConfigValue is null
            // and the method returns 0.
            string result = this.QueryItem(trialModeConfigKey).ConfigValue;
            return result == "1" ? 1 : 0;
        }

        /// <summary>
        /// 获取产品标识 ProductTag
        /// </summary>
        public string QueryWithProductType()
        {
            string key = "ProductType";
            return this.QueryItem(key).ConfigValue;

        }
        #endregion

        #region 基础查询
        /// <summary>
        /// 获取单条配置
        /// </summary>
        public Entitys.FMD_SysConfigEntity QueryItem(string key)
        {
            var result = this.Query(key);
            Entitys.FMD_SysConfigEntity entity = null;
            // Looks up the key with the same ToLowerTrim call that Query used for its dictionary
            // keys, so both sides match.
            if (result.TryGetValue(key.ToLowerTrim(), out entity))
            {
                return entity;
            }
            // TryGetValue leaves entity null on a miss, so a missing key yields a new empty entity
            // rather than null.
            return entity ?? new Entitys.FMD_SysConfigEntity();
        }

        /// <summary>
        /// 配置表-根据键获取配置信息
        /// </summary>
        public IDictionary<string, Entitys.FMD_SysConfigEntity> Query(string key = "")
        {
            IList<Entitys.FMD_SysConfigEntity> list = new System.Collections.Generic.List<Entitys.FMD_SysConfigEntity>();
            if (key.IsNullOrWhiteSpace())
            {
                list = this.GetList();
            }
            else
            {
                list = this.GetList(exp => exp.ConfigKey == key);
            }
            if (list == null || list.Count <= 0)
            {
                return new System.Collections.Generic.Dictionary<string, Entitys.FMD_SysConfigEntity>();
            }
            // ToDictionary throws if two rows reduce to the same key after ToLowerTrim.
            return list.ToDictionary(keyselector => keyselector.ConfigKey.ToLowerTrim(), valueselector => valueselector);
        }

        #endregion
        #region 扩展方法

        internal Dtos.SysConfigDto GetMasterConfig()
        {
            try
            {
                string strSql = @"SELECT
                                    MAX(ISNULL( CASE WHEN ConfigKey = 'IsSaas' THEN ConfigValue END,0)) AS IsSaas
                                    ,MAX(ISNULL(CASE WHEN ConfigKey = 'TryOutMode' THEN ConfigValue END,0)) AS TryOutMode
                                    ,MAX(ISNULL(CASE WHEN ConfigKey = 'ProductType' THEN ConfigValue END,0)) AS ProductType
                                    FROM FMD_SysConfig ";
                // Each CASE keeps only its own key's value, ISNULL turns the other rows into 0,
                // and MAX picks the largest as a string; for example, rows IsSaas='1' and
                // TryOutMode='0' give IsSaas MAX('1','0','0')='1'.
                return this.Db.Ado.SqlQuery<Dtos.SysConfigDto>(strSql).FirstOrDefault() ?? new Dtos.SysConfigDto();

            }
            catch (Exception ex)
            {
                // Logs the error and falls through to return an empty DTO.
                LogFactory.Instance.Error($"狗：获取账套信息失败(GetMasterConfig)", ex);
            }
            return new Dtos.SysConfigDto();
        }
        #endregion
    }
}
