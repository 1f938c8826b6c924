/*
 * Content model for extending a dog's validity. ExpiringTime is sent as a string, as given, and
 * BuyAll as an integer flag, under the attribute names.
 */
using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys.WLT
{
    [Serializable]
    public class DogDelay_Entity : AopObject
    {
        /// <summary>
        /// 硬件序列号
        /// </summary>
        [XmlElement("dognumber")]
        public string DogNumber { get; set; }

        /// <summary>
        /// 硬件注册码
        /// </summary>
        [XmlElement("licensecode")]
        public string LicenseCode { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        [XmlElement("expiringtime")]
        public string ExpiringTime { get; set; }

        /// <summary>
        /// 是否全模块
        /// </summary>
        [XmlElement("buyall")]
        public int BuyAll { get; set; }
    }
}
