using Galbenia.Web.Script;
using System.Collections.Generic;

namespace System;

/// <summary>
/// 主控制器
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class PageController<T> : Page where T : class, new()
{

    /// <summary>
    /// The parameter
    /// </summary>
    private T _param;

    /// <summary>
    /// 页面参数
    /// </summary>
    /// <value>The page parameters.</value>
    protected T pageParams
    {
        get
        {
            // The raw page parameters are converted through JSON into T only on first access, and
            // the result is cached; the setter replaces the cached value without touching the raw
            // parameters.
            if (_param == null)
            {
                _param = ((IDictionary<string, object>)base.pageParams).ToJson().JsonToObject<T>();
            }
            return _param;
        }
        set { _param = value; }
    }
}
