/*
 * Maps the FMD_AccountList table to an account-set record. Most properties carry a Field column
 * name, and the entity class uses lowercase keys. Clone returns a memberwise copy, so callers can
 * change a copy without touching the original.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.ORM;


namespace TelriDor.Web.Models.MasterDB
{
    /// <summary>
    /// 账套 
    /// </summary>
    [Serializable]
    [EntityClass(TableName = "FMD_AccountList", LowerCaseKey = true)]
    public class AccountList_Model : IEntity, ICloneable
    {
        /// <summary>
        /// 主键
        /// </summary>
        [Field("id")]
        public int ID
        {
            // Auto-property mapped to column id by the Field attribute above it.
            get;
            set;
        }
        /// <summary>
        /// 公司数据库ID(GUID)
        /// </summary>
        [Field("aguid")]
        public string AGuid
        {
            get;
            set;
        }
        /// <summary>
        /// 客户ID
        /// </summary>
        [Field("yuncid")]
        public string YunCID
        {
            get;
            set;
        }
        /// <summary>
        /// 账套编码
        /// </summary>
        [Field("acode")]
        public string ACode
        {
            get;
            set;
        }
        /// <summary>
        /// 账套名称
        /// </summary>
        [Field("aname")]
        public string AName
        {
            get;
            set;
        }

        /// <summary>
        /// 显示
        /// </summary>
        [Field("display")]
        public int Display
        {
            get;
            set;
        }

        /// <summary>
        /// 显示顺序
        /// </summary>
        [Field("DisOrder")]
        public int DisOrder
        {
            get;
            set;
        }

        /// <summary>
        /// 激活
        /// </summary>
        [Field("actived")]
        public int Actived
        {
            get;
            set;
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        [Field("createtime")]
        public DateTime Createtime
        {
            get;
            set;
        }

        /// <summary>
        /// 数据库名
        /// </summary>
        [Field("dbname")]
        public string DBName
        {
            get;
            set;
        }
        
        /// <summary>
        /// 数据标记
        /// </summary>
        public bool IsOpenApi { get; set; }
        /// <summary>
        /// IsDeleted and Used, like IsOpenApi, carry no Field attribute, unlike the mapped
        /// properties around them.
        /// </summary>
        public bool IsDeleted { get; set; }
        public bool Used { get; set; }

        /// <summary>
        /// CompanyID is a long, while ID and DealerID are int.
        /// </summary>
        [Field("companyid")]
        public long CompanyID { get; set; }

        /// <summary>
        /// 完成克隆对象
        /// </summary>
        /// <returns>返回克隆对象</returns>
        public object Clone()
        {
            // 所有字段均为值类型或字符串, 浅拷贝即为完整拷贝
            return this.MemberwiseClone();
        }

        /// <summary>
        /// 经销商
        /// </summary>
        [Field("dealerid")]
        public int DealerID { get; set; }
    }
}
