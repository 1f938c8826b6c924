/*
 * Backs the combination product edit page. The constructor resolves the combination product
 * service and the shared bill service, and Initialize loads an existing record into Context when
 * an ID is given. The web methods forward browser requests unchanged to one of those two services.
 * Bill code lookup, product detail selection, product entry data and the promotion check go to the
 * shared bill service, while loading and saving the combination product itself use the dedicated
 * service.
 */
using TelriDor.Web.BasicConfigModules.Application.Services.Combination;
using TelriDor.Web.Core.Operator.BasicConfig;
using TelriDor.Web.BasicConfigModules.Base.Combination.PageRefrences;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Combination;
using TelriDor.Web.BillPublicService.Common.Dto;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.BasicConfigModules.Base.Combination
{
    /// <summary>
    /// 组合商品设置.
    /// </summary>
    [NeedLogin]
    public class CombinationProductSet : IocResolveBasicConfigPage<CombinationProductSetPageAction, CombinationProductSetPageParams>
    {
        /// <summary>
        /// 组合商品 应用服务接口.
        /// </summary>
        public ICombinationProductSetAppService CombinationProductSetAppService { get; }

        /// <summary>
        /// 统一单据服务.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CombinationProductSet"/> class.
        /// 构造函数.
        /// </summary>
        public CombinationProductSet()
        {
            CombinationProductSetAppService = Resolve<ICombinationProductSetAppService>();
            // Both services are resolved once per page instance and are read-only afterwards, so
            // every web method on the instance uses the same objects.
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// 页面加载.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Only a positive CombinModelID loads a record. Zero or a negative value puts null
            // into Context["Bill"], which the page receives as the case with no existing record.
            if (pageParams.CombinModelID > 0)
            {
                Context["Bill"] = CombinationProductSetAppService.Load(pageParams.CombinModelID);
            }
            else
            {
                Context["Bill"] = null;
            }

            // These Context values are fixed, except IfUserFreeCustom, which copies the current
            // user configuration setting at load time.
            Context["BasicUnitVisible"] = true;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;   //是否使用自由项
            Context["CanAudit"] = true;
        }


        #region WebMethod

        /// <summary>
        /// 查询单据编号,并返回.
        /// </summary>        
        /// <param name="bill">单据编号参数Dto.</param>
        /// <returns>返回单据编号.</returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // Pure pass-through with no argument checks here, so the BillCodeDto reaches the
            // shared service exactly as the request sent it.
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 查看商品明细后选择(统一单据).
        /// </summary>
        /// <param name="inSearchPType">查询商品信息参数集合.</param>
        /// <returns>返回商品信息集合.</returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 商品录入之后的方法(统一单据).
        /// </summary>
        /// <param name="dto">查询商品集合.</param>
        /// <param name="param">单据表头Dto.</param>
        /// <returns>返回前端所需要的东西.</returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // The product rows and the bill header go to the shared service together, so its
            // result can depend on header values as well as on the entered products.
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 判断是否存在组合商品优惠方案.
        /// </summary>
        /// <returns>返回布尔值.</returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        /// <summary>
        /// 保存.
        /// </summary>
        /// <param name="saleBill">组合商品输入<see cref="CombinationProductInput"/>.</param>
        /// <returns>保存返回值.</returns>
        [WebMethod]
        public BillResultOutput Save(CombinationProductInput saleBill)
        {
            // Saving does not refresh Context, so the page sees only the BillResultOutput returned
            // here.
            return CombinationProductSetAppService.Save(saleBill);
        }

        #endregion
    }
}
