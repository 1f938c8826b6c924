using AutoMapper;
using Newtonsoft.Json;
using System.Web;

namespace TelriDor.Web.Core.Plugin
{
    /// <summary>
    /// Values are explicit from zero and ordered Add, Del, Edit; reordering or inserting members
    /// changes stored or serialized numeric values.
    /// </summary>
    public enum PlugInOperate
    {
        /// <summary>
        /// 增加
        /// </summary>
        Add = 0,
        /// <summary>
        /// 删除
        /// </summary>
        Del,
        /// <summary>
        /// 修改
        /// </summary>
        Edit
    }
}
