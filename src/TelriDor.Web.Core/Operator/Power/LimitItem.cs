using System;
using System.Security.Cryptography;
using TelriDor.Web.Core.Operator.Common;
using System.Xml.Serialization;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Core.Operator.Power
{
    /// <summary>
    /// One permission item: display name, key, whether it is written to the page context, and its
    /// value.
    /// </summary>
    public class LimitItem
    {
        /// <summary>
        /// 操作名称
        /// </summary>
        public string ParamName { get; set; }

        /// <summary>
        /// 权限KEY
        /// </summary>
        public string ParamKey { get; set; }

        /// <summary>
        /// 是否写入到上下文
        /// </summary>
        public bool IsBindContext { get; set; }

        /// <summary>
        /// 权限值
        /// </summary>
        public bool Value { get; set; }
    }

   /// <summary>
   /// LogicItemAction识别
   /// </summary>
    public class LogicItemAction : LimitItem
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="itemPower"></param>
        public LogicItemAction(HasItemPower itemPower)
        {
            this.ItemPower = itemPower;
        }

        /// <summary>
        /// 参数
        /// </summary>
        public HasItemPower ItemPower { get; private set; }
    }

   /// <summary>
   /// 权限配置过渡类
   /// </summary>
    public class ItemAction : LimitItem
    {
        /// <summary>
        /// Maps an enum member to a permission item; always marked for context binding.
        /// </summary>
        private Enum enumItem = null;
        private string actionName;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="e"></param>
        /// <param name="type"></param>
        public ItemAction(Enum e, Type type)
            : this(e)
        {
            this.Type = type;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="e"></param>
        public ItemAction(Enum e)
        {
            this.IsBindContext = true;
            this.enumItem = e;
        }

        /// <summary>
        /// 权限项名称
        /// </summary>
        public string ActionName
        {
            get
            {
                // The name is looked up once and cached; an empty result is looked up again on
                // each read.
                if (string.IsNullOrEmpty(actionName))
                    actionName = PowerManager.GetEnumPowrName(this.enumItem);
                return actionName;
            }
        }

        /// <summary>
        /// 内部设置权限项操作
        /// </summary>
        /// <param name="type"></param>
        internal void SetType(Type type)
        {
            // The first type set wins; later calls are ignored.
            if (this.Type != null)
                return;
            this.Type = type;
        }

        /// <summary>
        /// 操作类型
        /// </summary>
        public Type Type { get; private set; }

        /// <summary>
        /// 权限项值
        /// </summary>
        public Enum EnumItem
        {
            get
            {
                return enumItem;
            }
        }
    }
}
