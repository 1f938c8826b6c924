using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
    /// <summary>
    /// Registration payload. The XmlElement names are the field names the service sees. Property
    /// names can change, but element names cannot.
    /// </summary>
    [Serializable]
    public class WltDogRegObject:AopObject
    {
        /// <summary>
        /// 硬件序列号
        /// </summary>
        [XmlElement("dognumber")]
        public string DogNumber{ get; set; }
        /// <summary>
        /// 经销商名称，4-15个字符
        /// </summary>
        [XmlElement("agentname")]
        public string AgentName{ get; set; }
        /// <summary>
        /// 经销商代码，4-15个字符
        /// </summary>
        [XmlElement("agentcode")]
        public string AgentCode{ get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        [XmlElement("expiringtime")]
        public string ExpiringTime{ get; set; }
        /// <summary>
        /// 是否全模块
        /// </summary>
        [XmlElement("buyall")]
        public int BuyAll{ get; set; }
        /// <summary>
        /// 用户数量
        /// </summary>
        [XmlElement("usercount")]
        public int UserCount{ get; set; }
        /// <summary>
        /// 版本类型
        /// </summary>
        [XmlElement("goodstype")]
        public string GoodsType{ get; set; }
        /// <summary>
        /// 模块序列
        /// </summary>
        [XmlElement("moduletype")]
        public string ModuleType{ get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        [XmlElement("actiontype")]
        public string ActionType{ get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [XmlElement("remarks")]
        public string Remarks{ get; set; }
    }
}
