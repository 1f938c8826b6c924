/*
 * Content model for stopping a dog. It carries the dog number, license code, an integer stop flag
 * and a reason, serialized under the lowercase attribute names.
 */
using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys.WLT
{
    [Serializable]
    public class DogStop_Entity : AopObject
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
        /// 停用标志
        /// </summary>
        [XmlElement("isstop")]
        public int IsStop { get; set; }

        /// <summary>
        /// 停用原因
        /// </summary>
        [XmlElement("stopreason")]
        public string StopReason { get; set; }
    }
}
