/*
 * Supplies caption overrides for material records, mapping field names to Chinese display captions
 * grouped as basic info, units and prices. CaptionList rebuilds the map through SetCaption on
 * every read, so each caller gets its own dictionary and changes to it do not carry over.
 * GetBaseInfoExpand.GetCaption loads this class by name through reflection and reads CaptionList.
 */
namespace TelriDor.Web.CommonModules.BaseInfoExpand.Config
{
    using System.Collections.Generic;

    /// <summary>
    /// 物料档案显示配置文件
    /// </summary>
    public class MPtypeBaseInfoConfig : IBaseInfoConfig
    {
        /// <summary>
        /// 字段配置清单
        /// </summary>
        public Dictionary<string, string> CaptionList
        {
            get { return SetCaption(); }
        }

        /// <summary>
        /// 设置字段配置
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> SetCaption()
        {
            // Keys are compared with XML DataField values first exactly and then lower-cased, so a
            // mixed-case key such as Pycode matches only an identically spelled field, while an
            // all-lower-case key also matches any capitalisation of it.
            Dictionary<string, string> caption = new Dictionary<string, string>();
            /***基本信息***/
            caption.Add("Name", "物料简名");
            caption.Add("Pycode", "物料拼音码");
            caption.Add("Comment", "物料备注");
            caption.Add("Standard", "物料规格");
            caption.Add("Type", "物料型号");
            caption.Add("ProducingArea", "物料产地");
            caption.Add("IsService", "(物料)服务商品");
            caption.Add("CategoryName", "物料类别");
            caption.Add("TurnoverDays", "物料参考周转天数");
            caption.Add("FreeItem", "物料自由项类型");

            caption.Add("Validdays", "物料近效期（天）");					
            caption.Add("Usefullifeday","物料有效期（天）");						
            // Lower-case keys such as createdate and the unit keys below also pass the lower-cased
            // ContainsKey check in GetBaseInfoConfig, so a matching column is flagged isUserDefine
            // and takes this caption as its SystemName.
            caption.Add("createdate","物料建档日期");

            /***单位***/	
            caption.Add("baseunitname","物料基本计量单位");		
            caption.Add("Aufullname","物料浮动计量单位");		
            caption.Add("buyunitname","物料采购默认单位");			
            caption.Add("saleunitname","物料销售默认单位");            
            caption.Add("stockunitname","物料存货默认单位");            
            caption.Add("buyunitrate","物料采购默认单位换算率");           
            caption.Add("saleunitrate","物料销售默认单位换算率");          
            caption.Add("stockunitrate","物料存货默认单位换算率");          

            caption.Add("Saleauxiliaryunitfullname1","物料辅助单位1名称");      
            caption.Add("Saleauxiliaryunitfullname2","物料辅助单位2名称");      
            caption.Add("Saleauxiliaryunitfullname3","物料辅助单位3名称");      
            caption.Add("Saleauxiliaryunittranslate1","物料辅助单位1换算率");   
            caption.Add("Saleauxiliaryunittranslate2","物料辅助单位2换算率");   
            caption.Add("Saleauxiliaryunittranslate3","物料辅助单位3换算率");   
            caption.Add("unitentrycode","物料基本单位条码");  
            caption.Add("Saleauxiliaryunitentrycode1","物料辅助单位1条码");			
            caption.Add("Saleauxiliaryunitentrycode2","物料辅助单位2条码");		
            caption.Add("Saleauxiliaryunitentrycode3","物料辅助单位3条码");		
            caption.Add("goodsimg","物料图片");					

            /***价格***/	
            caption.Add("Prebuyprice1","物料预设进价1");		
            // Every key must be unique, since Dictionary.Add throws on a repeated key; keys that
            // differ only in case count as distinct.
            caption.Add("Prebuyprice2","物料预设进价2");		
            caption.Add("Prebuyprice3","物料预设进价3");		
            caption.Add("Prebuyprice4","物料预设进价4");		
            caption.Add("Prebuyprice5","物料预设进价5");		
            caption.Add("Topbuyprice","物料最高进价");
            caption.Add("Presaleprice1","物料预设售价1");
            caption.Add("Presaleprice2","物料预设售价2");
            caption.Add("Presaleprice3","物料预设售价3");
            caption.Add("Presaleprice4","物料预设售价4");
            caption.Add("Presaleprice5","物料预设售价5");
            caption.Add("Presaleprice6","物料预设售价6");
            caption.Add("Presaleprice7","物料预设售价7");
            caption.Add("Presaleprice8","物料预设售价8");
            caption.Add("Presaleprice9","物料预设售价9");
            caption.Add("Presaleprice10","物料预设售价10");
            caption.Add("Retailprice","物料零售价");					
            caption.Add("Topsaleprice","物料最高售价");				
            caption.Add("Lowsaleprice","物料最低售价");
            return caption;
        }
    }
}
