/***** Tallenex.Web.Core.BaseInfo.BaseInfoTools *****/
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web;

using Models;

namespace Tallenex.Web.Core.BaseInfo
{
    /// <summary>
    /// Builds lookup lists of currency and unit-of-measure DTOs for callers. Each method checks the
    /// configured system type, reads and maps database rows only for S3, and otherwise returns an
    /// empty list.
    /// </summary>
    public static class BaseInfoTools
    {
        #region 私有方法

        /// <summary>
        /// 获取币种信息列表
        /// </summary>
        internal static List<Ac_Bas_Currency_Dto> GetCurrencylist()
        {
            if (AppSettings.AcSystemType == SystemType.S3)
            {
                // Rows flagged as deleted are left out before the rows are mapped to DTOs.
                return ObjectMapper.MappingList<Ac_Bas_Currency_Dto>(DbManger.GetList<S3_Ac_Currency_Db>(p => !p.deleted));
            }
            else
            {
                // Other system types get a new empty list rather than null.
                return new List<Ac_Bas_Currency_Dto>();
            }
        }

        /// <summary>
        /// 获取计量单位列表
        /// </summary>
        private static List<Ac_Bas_PType_Unit_Dto> GetPTypeUnitlist()
        {
            if (AppSettings.AcSystemType == SystemType.S3)
            {
                // Unlike currencies, every unit row is read, with no deleted filter.
                return ObjectMapper.MappingList<Ac_Bas_PType_Unit_Dto>(DbManger.GetList<S3_Bas_PType_Unit_Db>());
            }
            else
            {
                return new List<Ac_Bas_PType_Unit_Dto>();
            }
        }

        #endregion
    }
}
