/*
 * Converts parameter objects before a Dapper or SqlSugar call and copies values back into a
 * SqlParameters afterwards. A SqlParameters argument is replaced by its Dapper or SqlSugar form,
 * null or a blank string becomes null, and any other object passes through unchanged for the
 * library to interpret. After execution the ExecuteAfter_SetSqlParameters overloads and
 * SetDataReaderParameters push the resulting values, such as output parameters, back through
 * ReSetValue or ParamInfo so SqlParameters.Get<T> can read them. Each write-back method does
 * nothing when its argument is not a SqlParameters.
 */
using Dapper;
using SqlSugar;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JalviTec.ORM
{
    internal static class SqlParametersExtensions
    {

        internal static object ToDapperParameters(this object param)
        {
            if (param == null)
            {
                return null;
            }
            // A blank string such as "  " counts as no parameters; a non-blank string passes
            // through unchanged.
            if (param.GetType() == typeof(string))
            {
                if (string.IsNullOrWhiteSpace((param ?? "").ToString()))
                {
                    return null;
                }
            }
            object _param = null;
            if (param != null)
            {
                if (param is SqlParameters)
                {
                    _param = (param as SqlParameters).GetDapperParameters();
                }
                else
                {
                    _param = param;
                }
            }
            return _param;
        }

        internal static object ToSugarParameters(this object param)
        {
            if (param == null)
            {
                return null;
            }
            if (param.GetType() == typeof(string))
            {
                if (string.IsNullOrWhiteSpace((param ?? "").ToString()))
                {
                    return null;
                }
            }
            object _param = null;
            if (param != null)
            {
                if (param is SqlParameters)
                {
                    _param = (param as SqlParameters).GetSugarParameters();
                }
                else
                {
                    _param = param;
                }
            }
            return _param;
        }

        internal static SugarParameter[] ToSugarParameters(this IAdo ado, object param)
        {
            // Null gives an empty array without calling GetParameters.
            if (param == null)
            {
                return (new List<SugarParameter>()).ToArray();
            }
            // The object is converted first, so a SqlParameters reaches GetParameters as a
            // SugarParameter array.
            var _param = ToSugarParameters(param);
            return ado.GetParameters(_param);
        }

        internal static void SetDataReaderParameters(this IAdo ado, object param = null)
        {
            if (param == null)
            {
                return;
            }
            if (!(param is SqlParameters))
            {
                return;
            }
            // Reader parameter values are copied into the SqlParameters, then the collection on
            // the IAdo is set to null.
            SetDataReaderParameters(ado.DataReaderParameters, param);
            ado.DataReaderParameters = null;
        }

        private static void SetDataReaderParameters(this IDataParameterCollection dataParameters, object param = null)
        {
            if (param == null)
            {
                return;
            }
            if (!(param is SqlParameters))
            {
                return;
            }
            if (dataParameters == null)
            {
                return;
            }
            SqlParameters sqlParam = param as SqlParameters;
            if (sqlParam == null)
            {
                return;
            }
            // Each reader parameter overwrites the value with the matching cleaned name; names not
            // in the SqlParameters are ignored.
            foreach (IDataParameter item in dataParameters)
            {
                sqlParam.ReSetValue(item.ParameterName, item.Value);
            }
        }

        internal static void ExecuteAfter_SetSqlParameters(this SugarParameter[] sugarParameters, object sqlParameters = null, IDataParameterCollection dataParameters = null)
        {
            if (!(sqlParameters is SqlParameters))
            {
                return;
            }
            var sqlParams = sqlParameters as SqlParameters;
            foreach (var item in sugarParameters)
            {
                // Sets ParamInfo.Value directly; the lookup cleans the name, so prefixed
                // SugarParameter names still match.
                var param = sqlParams.Get(item.ParameterName);
                if (param != null)
                {
                    param.Value = item.Value;
                }
            }

            // The reader collection is applied after the array, so its values win for names
            // present in both.
            if (dataParameters != null)
            {
                SetDataReaderParameters(dataParameters, sqlParameters);
            }
        }

        internal static void ExecuteAfter_SetSqlParameters(this DynamicParameters dynamicParameters, object sqlParameters = null)
        {
            if (!(sqlParameters is SqlParameters))
            {
                return;
            }
            var sqlParams = sqlParameters as SqlParameters;
            // Only Dapper names that exactly equal a stored cleaned key are copied back.
            foreach (var pre in dynamicParameters.ParameterNames.Where(pre => sqlParams.ParameterNames.Any(key => key == pre)))
            {
                var val = dynamicParameters.Get<object>(pre);
                // Null results are skipped, so a NULL output keeps the earlier value in the
                // SqlParameters.
                if (val != null)
                {
                    sqlParams.ReSetValue(pre, val);
                }
            }
        }
    }
}
