/*
 * Content model for a dog return, made of the dog number, license code and remarks. These are
 * serialized under the lowercase element names given in the attributes.
 */
using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys.WLT
{
    [Serializable]
    public class DogBack_Entity : AopObject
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
        /// 备注
        /// </summary>
        [XmlElement("remarks")]
        public string Remarks { get; set; }
    }
}
