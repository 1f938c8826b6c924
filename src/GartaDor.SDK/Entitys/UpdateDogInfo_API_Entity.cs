/*
 * Content model for a dog update call. Each XmlElement attribute sets the lowercase element name
 * its property is serialized under. Renaming a property leaves the serialized name alone, but
 * editing an attribute changes it.
 */
using System;
using System.Xml.Serialization;

namespace GartaDor.SDK.Entitys
{
    #region 服务端接口
    [Serializable]
    public class UpdateDogInfo_API_Entity : AopObject
    {
        /// <summary>
        /// Dog序列号
        /// </summary>
        [XmlElement("dognumber")]
        public string DogNumber { get; set; }

        /// <summary>
        /// 上次注册成功的注册号
        /// </summary>
        [XmlElement("registercode")]
        public string RegisterCode { get; set; }

        /// <summary>
        /// 是否需要加密狗信息
        /// </summary>
        [XmlElement("isneedencrypt")]
        public bool IsNeedEncrypt { get; set; }

        /// <summary>
        /// 设备UUID
        /// </summary>
        [XmlElement("uuid")]
        public string UUID { get; set; }

        /// <summary>
        /// 加密DB GUID
        /// </summary>
        [XmlElement("dbguid")]
        public string DBGuid { get; set; }
    }
    #endregion
}
