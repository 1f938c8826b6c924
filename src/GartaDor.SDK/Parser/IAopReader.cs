using System;
using System.Collections;
using System.Collections.Generic;

namespace GartaDor.SDK.Parser
{
    /// <summary>
    /// 将AOPResponse的读取抽象出来，避免开源API对JSON工具（例如Jayrock）的依赖
    /// </summary>
    public delegate object DAopConvert(IAopReader reader, Type type);

    /// <summary>
    /// Lookups take object names, except GetListObjects, which takes string names.
    /// GetReferenceObject and GetListObjects pass this reader and the target type to the supplied
    /// DAopConvert to build each value.
    /// </summary>
    public interface IAopReader
    {
        /// <summary>
        /// 字段是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        bool HasReturnField(object name);

        /// <summary>
        /// 获取字段对应的初始类型的值
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        object GetPrimitiveObject(object name);

        /// <summary>
        /// 获取引用类型的对象
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="convert"></param>
        /// <returns></returns>
        object GetReferenceObject(object name, Type type, DAopConvert convert);

        /// <summary>
        /// 获取列表对象
        /// </summary>
        /// <param name="listName"></param>
        /// <param name="itemName"></param>
        /// <param name="type"></param>
        /// <param name="convert"></param>
        /// <returns></returns>
        IList GetListObjects(string listName, string itemName, Type type, DAopConvert convert);
    }
}
