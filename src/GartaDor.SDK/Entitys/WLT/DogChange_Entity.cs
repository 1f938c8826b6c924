/*
 * Content model for swapping one dog for another. It carries the old and new dog numbers, the
 * license code and remarks under the lowercase element names in the attributes.
 */
using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys.WLT
{
    [Serializable]
    public class DogChange_Entity : AopObject
    {
        /// <summary>
        /// 硬件序列号
        /// </summary>
        [XmlElement("olddognumber")]
        public string OldDogNumber { get; set; }

        /// <summary>
        /// 硬件注册码
        /// </summary>
        [XmlElement("licensecode")]
        public string LicenseCode { get; set; }

        /// <summary>
        /// 新Dog序列号
        /// </summary>
        [XmlElement("newdognumber")]
        public string NewDogNumber { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [XmlElement("remarks")]
        public string Remarks { get; set; }
    }
}
