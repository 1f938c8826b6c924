/*
 * Maps one row of FMD_Company: a licensed company's cloud ids, contact and dealer details, user
 * and account limits, expiry dates, status and host URL. SugarColumn attributes tie each property
 * to its column, and the database generates Id. None of the properties has an initializer, so any
 * value a caller does not set keeps its type default.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SqlSugar;

namespace JalviTec.DogClient.Entitys
{
    /// <summary>
    /// 软狗授权公司信息表
    /// </summary>
    [Serializable]
    [SugarTable("FMD_Company")]
    public class FMD_CompanyEntity : TelriDor.IEntity
    {
        /// <summary>
        /// Primary key and identity, so the database assigns it on insert and SqlSugar leaves this
        /// column out of the insert.
        /// </summary>
        [SugarColumn(ColumnName = "Id", IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }
        /// <summary>
        /// No initializer, so it stays null unless set, unlike the YunCID default of "" on
        /// FMD_AccountListEntity.
        /// </summary>
        [SugarColumn(ColumnName = "YunCID")]
        /// <summary>
        /// 耘账套id
        /// </summary>
        public string YunCID { get; set; }

  
        [SugarColumn(ColumnName = "YunServerID")]
        /// <summary>
        /// 耘账套服务器id
        /// </summary>
        public string YunServerID { get; set; }

        [SugarColumn(ColumnName = "FullName")]
        /// <summary>
        /// 客户端商业名称 
        /// </summary>
        public string FullName { get; set; }

        [SugarColumn(ColumnName = "Tel")]
        /// <summary>
        ///客户电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 账套最大用户数
        /// </summary>
        [SugarColumn(ColumnName = "UserCount")]
        public int UserCount { get; set; }

        /// <summary>
        /// Nullable, so a company without a dealer stores NULL rather than 0.
        /// </summary>
        [SugarColumn(ColumnName = "DealerId")]
        /// <summary>
        /// 经销商ID
        /// </summary>
        public int? DealerId { get; set; }
        [SugarColumn(ColumnName = "DealerCode")]
        /// <summary>
        /// 经销商编码
        /// </summary>
        public string DealerCode { get; set; }
        [SugarColumn(ColumnName = "DealerTel")]
        /// <summary>
        ///经销商电话
        /// </summary>
        public string DealerTel { get; set; }
        [SugarColumn(ColumnName = "DealerConsultant")]
        /// <summary>
        /// 经销商会销售顾问
        /// </summary>
        public string DealerConsultant { get; set; }
        [SugarColumn(ColumnName = "DealerQQ")]
        /// <summary>
        /// 经销商QQ
        /// </summary>
        public string DealerQQ { get; set; }

        /// <summary>
        /// Held as a string, so no date parsing or validation happens on read or write.
        /// </summary>
        [SugarColumn(ColumnName = "DealerServiceDate")]
        /// <summary>
        /// 经销商售后日
        /// </summary>
        public string DealerServiceDate { get; set; }
        [SugarColumn(ColumnName = "DealerServiceUrl")]
        /// <summary>
        /// 经销商热线地址
        /// </summary>
        public string DealerServiceUrl { get; set; }

        /// <summary>
        /// A non-nullable DateTime with no default, so if it is never set it holds
        /// DateTime.MinValue.
        /// </summary>
        [SugarColumn(ColumnName = "CreateDate")]
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// Nullable, so a missing expiry reads back as null instead of a date.
        /// </summary>
        [SugarColumn(ColumnName = "ExpireDate")]
        /// <summary>
        /// 到期时间
        /// </summary>
        public DateTime? ExpireDate { get; set; }

        /// <summary>
        /// 云服务器到期时间
        /// </summary>
        [SugarColumn(ColumnName = "ServerExpireDate")]
        public DateTime? ServerExpireDate { get; set; }

        /// <summary>
        /// The column is named STATUS in upper case, while the property is Status.
        /// </summary>
        [SugarColumn(ColumnName = "STATUS")]
        /// <summary>
        /// 状态(0=已授权 1=终止服务  2=正式版已到期 )
        /// </summary>
        public int Status { get; set; }
        [SugarColumn(ColumnName = "Contents")]
        /// <summary>
        /// 软件信息
        /// </summary>
        public string Contents { get; set; }
        /// <summary>
        /// Plain int, so an unset value is 0.
        /// </summary>
        [SugarColumn(ColumnName = "AllowAccount")]
        /// <summary>
        /// 账套数量限制
        /// </summary>
        public int AllowAccount { get; set; }
        /// <summary>
        /// 授权延期次数
        /// </summary>
  
        [SugarColumn(ColumnName = "DelayCount")]
        public int DelayCount { get; set; }
        /// <summary>
        /// 授权域名
        /// </summary>
        [SugarColumn(ColumnName = "HostUrl")]
        public string HostUrl { get; set; }

    }
}
