using TelriDor.Web.Config;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.Operator.Common;
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace TelriDor.Web.DataValidate.SysManage.PayInfoConfigurations
{
    /// <summary>
    /// Settings of one payment account. Validate collects every failed rule into ModelState instead
    /// of stopping at the first one, so a single save can report several messages.
    /// </summary>
    public class PayConfigInfo : BaseParam
    {
        /// <summary>
        /// 支付方式
        /// </summary>
        public int PayType { get; set; }
        /// <summary>
        /// 表主键,
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 身份ID
        /// </summary>
        public string Pid { get; set; }
        /// <summary>
        /// 应用ID
        /// </summary>
        public string AppId { get; set; }
        /// <summary>
        /// 私钥
        /// </summary>
        public string PrivateKey { get; set; }
        /// <summary>
        /// 公钥
        /// </summary>
        public string PublicKey { get; set; }
        /// <summary>
        /// 分支机构
        /// </summary>
        public int SID { get; set; }
         /// <summary>
        /// 账号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 显示名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 启用会计科目
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否默认
        /// </summary>
        public int IsDefault { get; set; }

        /// <summary>
        /// 已关联pos机信息
        /// </summary>
        public List<PosInfo> PosInfo { get; set; }

        /// <summary>
        /// The collection is readonly, so errors only ever add up here. An instance that is
        /// validated twice reports each error twice.
        /// </summary>
        public readonly ModelErrorCollection ModelState = new ModelErrorCollection();
        /// <summary>
        /// 单项验证
        /// </summary>
        /// <param name="isTrue"></param>
        /// <param name="msg"></param>
        /// <param name="dataField"></param>
        /// <param name="isCombine"></param>
        protected void ItemValidate(bool isTrue, string msg, string dataField = "", bool isCombine = false)
        {
            // If isCombine is true, a failed check adds nothing. A caller can use it to skip a
            // single rule.
            if (isTrue && !isCombine)
                ModelState.AddModelError(msg, dataField);
        }
        /// <summary>
        /// 保存前验证收款账号信息
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="methodName"></param>
        public override void Validate(PageController controller, string methodName)
        {
            // The two basic fields are checked for every PayType.
            ItemValidate(String.IsNullOrEmpty(UserCode), "编号不能为空！", "usercode");
            ItemValidate(String.IsNullOrEmpty(FullName), "全名不能为空！", "fullname");
            // A branch is required only when UserConfigSetting.IfSType is on and this account is
            // not the default one. A default account may keep SID 0.
            ItemValidate(UserConfigSetting.IfSType && SID == 0 && IsDefault == 0, "分支机构不能为空！", "sid");
            // PayType 1 needs four key fields. Every other PayType value, including 0, falls to
            // the else branch and needs only Pid.
            if (PayType == 1)
            {
                ItemValidate(string.IsNullOrEmpty(Pid), "支付宝身份ID(PID)不能为空！", "pid");
                ItemValidate(string.IsNullOrEmpty(AppId), "支付宝应用ID(AppID)不能为空！", "appid");
                ItemValidate(string.IsNullOrEmpty(PublicKey), "支付宝公钥不能为空！", "publickey");
                ItemValidate(string.IsNullOrEmpty(PrivateKey), "支付宝密钥不能为空！", "privatekey");
            }
            else
            {
                // Here Pid holds the merchant number, so AppId and the keys are not checked in
                // this branch.
                ItemValidate(string.IsNullOrEmpty(Pid), "微信商户号不能为空！", "pid");
            }
        }

       }

    /// <summary>
	/// 已关联pos机信息
	/// </summary>
	public class PosInfo
    {
        /// <summary>
        /// POS主键
        /// </summary>
        public int PosID { get; set; }
        /// <summary>
        /// 收款账号主键
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// POS机账号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// POS机全名
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// POS机账号
        /// </summary>
        public string KUserCode { get; set; }
        /// <summary>
        /// POS机全名
        /// </summary>
        public string KFullName { get; set; }
    }
}
