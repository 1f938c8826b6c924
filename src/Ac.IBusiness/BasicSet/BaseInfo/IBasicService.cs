/*
 * Generic lookup of the first entity matching an expression, optionally mapped to a second type
 * T2.
 */
using System;
using System.Linq.Expressions;

namespace Ac.IBusiness.BasicSet.BaseInfo
{
    public interface IBasicService
    {
        T GetFirst<T>(Expression<Func<T, bool>> expression) where T : class, new();
        T2 GetFirst<T1, T2>(Expression<Func<T1, bool>> expression) where T1 : class, new();
    }
}
