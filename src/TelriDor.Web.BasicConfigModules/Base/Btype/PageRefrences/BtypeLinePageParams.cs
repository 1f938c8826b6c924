using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences
{
    /// <summary>
    /// Query parameters for the line page. Eid is taken from the session, so each instance belongs
    /// to the operator that created it.
    /// </summary>
    [Serializable]
    public class BtypeLinePageParams :PageBaseParams
    {
        public BtypeLinePageParams()
        {
            // This is set when the object is created, so a deserialized instance keeps the Eid of
            // the session that built it.
            Eid = SessionManager.EID;
        }
        /// <summary>
        /// 上级类别
        /// </summary>
        public string Parid { get; set; }
        /// <summary>
        /// 公司编号
        /// </summary>
        public int Eid { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public BtypeType BtypeType { get; set; }
        /// <summary>
        /// 删除标记
        /// </summary>
        public int Deleted { get; set; } = 1;
        /// <summary>
        /// 用户编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 查询关键字 往来单位全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 上级往来单位
        /// </summary>
        public string parentname { get; set; }
        /// <summary>
        /// 固定电话1
        /// </summary>
        public string Tel1 { get; set; }
        /// <summary>
        /// 固定电话2
        /// </summary>
        public string Tel2 { get; set; }
        /// <summary>
        /// 固定电话3
        /// </summary>
        public string Tel3 { get; set; }
        /// <summary>
        /// KP最低价起始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// KP最低价截至日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 录入方式
        /// </summary>
        public int EnterMode { get; set; }

        /// <summary>
        /// 显示完整路径
        /// </summary>
        public int ShowPath { get; set; }

        /// <summary>
        /// 授权店铺
        /// </summary>
        public string CompanyIds { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string Addr { get; set; }

        /// <summary>
        /// 联系人信息
        /// </summary>
        public string LinkName { get; set; }
        /// <summary>
        /// These filter on the contact-person fields that go with LinkName.
        /// </summary>
        public string LinkCall { get; set; }
        public string LinkMobil { get; set; }
        public string LinkTel { get; set; }
        public string LinkAddr { get; set; }

        /// <summary>
        /// 往来类型
        /// </summary>
        public string Etypeids { get; set; }

        /// <summary>
        /// 区域
        /// </summary>
        public string Arids { get; set; }

    }
}
