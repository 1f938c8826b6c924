using System;
using System.Collections.Generic;

namespace TelriDor
{
    /// <summary>
    /// 类型列表: 只收 TBaseType 及其子类的类型
    /// </summary>
    public class TypeList<TBaseType> : List<Type>
    {
        /// <summary>
        /// 加入类型 T
        /// </summary>
        public void Add<T>() where T : TBaseType
        {
            Add(typeof(T));
        }
    }
}
