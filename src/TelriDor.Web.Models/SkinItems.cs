using Galbenia.Web.Ajax;
using Galbenia.Web.ORM;

namespace TelriDor.Web.Models
{
    /// <summary>
    /// 所有换肤的方案, 用于做个换肤状态的保存
    /// </summary>
    [EntityClass(TableName = "skins", LowerCaseKey = true)]
    public class SkinItems : IEntity
    {
        /// <summary>
        /// 唯一的key值
        /// </summary>
        [Field("keyid")]
        public string KeyID { get; set; }
        /// <summary>
        /// 当前的换肤方案名称
        /// </summary>
        [Field("name")]
        public string Name { get; set; }
        /// <summary>
        /// 皮肤文件所在路径
        /// </summary>
        [Field("skinpath")]
        public string SkinPath { get; set; }
        /// <summary>
        /// 皮肤 Dll名称
        /// </summary>
        [Field("assemblyname")]
        public string AssemblyName { get; set; }
        /// <summary>
        /// 是否是默认皮肤  (0 : 不是默认皮肤 1:默认皮肤)
        /// </summary>
        [Field("isdefault")]
        public int IsDefault { get; set; }

    }
}
