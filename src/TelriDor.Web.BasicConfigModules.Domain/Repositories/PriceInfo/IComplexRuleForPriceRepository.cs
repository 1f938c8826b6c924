using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;
namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.PriceInfo
{
   /// <summary>
   /// Storage for compound pricing rules. A save writes the rule header, then its details, then one
   /// configuration set per scope: member, employee, customer, partner and store.
   /// </summary>
   public interface IComplexRuleForPriceRepository
    {
        //根据促销规则id获取复合规则基类
       ComplexRuleForPriceEntity GetComplexRuleForPriceinfo(int promoruleid);
        /// <summary>
        /// 根据促销规则id获取单据数据
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
       ComplexRuleForPriceEntity LoadBill(long billnumberid);
        /// <summary>
        /// Returns a result code for deleting the price bill.
        /// </summary>
        int Delete(int pricenumberid);
        /// <summary>
        /// Validates or approves the price bill and returns a result code.
        /// </summary>
        int Vaild(int pricenumberid);
    
        
        /// <summary>
        /// 保存复合规则基类基础信息
        /// </summary>
        /// <param name="billEntity"></param>
        /// <returns></returns>
        int SavePriceRule(ComplexRuleForPriceEntity billEntity);
        /// <summary>
        /// 保存明细数据
        /// </summary>
        /// <param name="billEntity"></param>
        void BillDetailSave(ComplexRuleForPriceEntity billEntity);
        /// <summary>
        /// 修改规则基础信息
        /// </summary>
        /// <param name="billEntity"></param>
        /// <returns></returns>
       int UpdatePriceRule(ComplexRuleForPriceEntity billEntity);
        /// <summary>
        /// 更新明细数据
        /// </summary>
        /// <param name="billEntity"></param>
       void BillDetailUpdate(ComplexRuleForPriceEntity billEntity);
       /// <summary>
       /// 价格单作废
       /// </summary>
       /// <param name="pricenumberid"></param>
       /// <returns></returns>
          int Vitiat(int pricenumberid);
        /// <summary>
        /// 会员配置
        /// </summary>
        /// <param name="billEntity"></param>
        void SavePriceRule_VipConfig(ComplexRuleForPriceEntity billEntity);
       /// <summary>
       /// 职员配置
       /// </summary>
       /// <param name="billEntity"></param>
        void SavePriceRule_EConfig(ComplexRuleForPriceEntity billEntity);
       /// <summary>
       /// 客户配置
       /// </summary>
       /// <param name="billEntity"></param>
        void SavePriceRule_KConfig(ComplexRuleForPriceEntity billEntity);
        /// <summary>
        /// 往来配置
        /// </summary>
        /// <param name="billEntity"></param>
        void SavePriceRule_BConfig(ComplexRuleForPriceEntity billEntity);
        /// <summary>
        /// 店铺配置
        /// </summary>
        /// <param name="billEntity"></param>
        void SavePriceRule_Stype(ComplexRuleForPriceEntity billEntity);

        /// <summary>
        /// 会员配置
        /// </summary>
        /// <param name="billEntity"></param>
        void UpdatePriceRule_VipConfig(ComplexRuleForPriceEntity billEntity);
        /// <summary>
        /// 职员配置
        /// </summary>
        /// <param name="billEntity"></param>
        void UpdatePriceRule_EConfig(ComplexRuleForPriceEntity billEntity);
        /// <summary>
        /// 客户配置
        /// </summary>
        /// <param name="billEntity"></param>
        void UpdatePriceRule_KConfig(ComplexRuleForPriceEntity billEntity);
        /// <summary>
        /// 往来配置
        /// </summary>
        /// <param name="billEntity"></param>
        void UpdatePriceRule_BConfig(ComplexRuleForPriceEntity billEntity);
        /// <summary>
        /// 店铺配置
        /// </summary>
        /// <param name="billEntity"></param>
        void UpdatePriceRule_Stype(ComplexRuleForPriceEntity billEntity);
    }
}
