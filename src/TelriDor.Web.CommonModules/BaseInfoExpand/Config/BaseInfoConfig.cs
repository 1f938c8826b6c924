/*
 * Builds the caption text for a kind of base information, such as a supplier or a product.
 * BaseInfoConfig leaves GetBaseCaption to each subclass and uses it in GetCaption. GetCaption
 * walks a list of column definitions and maps each lower-cased DataField to that base caption
 * followed by the column's own caption. CaptionList is rebuilt through SetCaption on every read,
 * and is empty unless a subclass overrides SetCaption.
 */
using Galbenia.Dependency;
using Galbenia.Language;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.BaseInfoExpand.Config
{
    /// <summary>
    /// 基础信息扩展抽象基类(可参考人员 或 编辑 的实现)
    /// </summary>
    public abstract class BaseInfoConfig : IBaseInfoConfig
    {
        /// <summary>
        /// 获取基础信息名称字符串(如: 供应商)
        /// </summary>
        /// <returns></returns>
        public abstract string GetBaseCaption();

        /// <summary>
        /// 字段配置清单: 这类配置的标题随列而定(GetCaption), 没有固定的字段标题
        /// </summary>
        public Dictionary<string, string> CaptionList
        {
            // Each read calls SetCaption again, so callers get a fresh dictionary rather than a
            // cached one.
            get { return SetCaption(); }
        }

        /// <summary>
        /// 设置字段配置
        /// </summary>
        public virtual Dictionary<string, string> SetCaption()
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// 转换后捕捉
        /// </summary>
        /// <param name="xmlObj"></param>
        /// <returns></returns>
        public virtual Dictionary<string, string> GetCaption(IHashObjectList xmlObj)
        {
            // Rows without a DataField are skipped. Two rows whose DataField differs only in
            // letter case produce the same key, so Add throws an ArgumentException. For example,
            // base caption "Supplier" plus a column with DataField "UserCode" and Caption "Code"
            // gives "usercode" → "SupplierCode".
            var dict = new Dictionary<string, string>();
            var name = GetBaseCaption();
            foreach (var val in xmlObj)
            {
                if (val["DataField"] != null)
                {
                    string suffix = name;
                    var langid = val["LangId"]?.ToString();
                    // When LangId is present, the text comes from AppLanguage with Caption as the
                    // second argument. Otherwise the raw Caption is appended. A null Caption
                    // appends nothing.
                    if (!string.IsNullOrWhiteSpace(langid))
                    {
                        suffix += AppLanguage.GetText(langid, val["Caption"]?.ToString());
                    }
                    else
                    {
                        suffix += val["Caption"]?.ToString();
                    }
                    dict.Add(val["DataField"].ToString().ToLower(), suffix);
                }
            }
            return dict;
        }
    }
}
