/*
 * Builds the data for a dropdown: AddItem appends an id/text/enable entry to Items and, for items
 * marked default, also records the id and builds DisplayText. Entries go into the separate Items
 * list, not into the base HashObjectList itself.
 */
using Galbenia.Web.Script;

using System.Collections.Generic;

namespace TelriDor.Web.Models
{
    /// <summary>
    /// 下拉框
    /// </summary>
    [System.Serializable]
    public class DropDownItemsModel : HashObjectList
    {
        /// <summary>
        /// 下拉框内显示文本
        /// </summary>
        public string DisplayText = "";
        /// <summary>
        /// 默认值
        /// </summary>
        public List<int> DefaultValue = new List<int>();
        /// <summary>
        /// javascript列表
        /// </summary>
        public IHashObjectList Items { get; private set; } = new HashObjectList();


        /// <summary>
        /// 添加一对显示对和值对
        /// </summary>
        /// <param name="id"></param>
        /// <param name="text"></param>
        public void AddItem(int id, string text, bool isDefault = false, bool enable = true)
        {
            if (isDefault)
            {
                // The first default replaces DisplayText and later ones append to it with a comma.
                // Defaults 1/"A" then 2/"B" give DisplayText "A,B" and DefaultValue [1, 2].
                if (DefaultValue.Count != 0 && DisplayText != "")
                {
                    DefaultValue.Add(id);
                    DisplayText += string.Format(",{0}", text);
                }
                else
                {
                    DefaultValue.Add(id);
                    DisplayText = text;
                }
            }
            // Every item is appended in call order, default or not. A disabled item is still
            // listed, with its enable flag stored as false.
            Items.Add(new DropDownDetail(id, text, enable));
        }
    }

    /// <summary>
    /// 下拉框内容
    /// </summary>
    [System.Serializable]
    public class DropDownDetail : HashObject
    {
        /// <summary>
        /// 初始化类的新实例
        /// </summary>
        /// <param name="id"></param>
        /// <param name="text"></param>
        /// <param name="enable"></param>
        public DropDownDetail(int id, string text, bool enable = true)
        {
            // Written under the lowercase keys id, text and enable.
            this["id"] = id;
            this["text"] = text;
            this["enable"] = enable;
        }
    }
}
