using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.VipModules.Application.Common
{
    /// <summary>
    /// 应用服务接口(公共类)
    /// </summary>
    public interface IPublicAppService
    {
        /// <summary>
        /// 新增一张单据
        /// </summary>
        /// <param name="billtype">单据类型</param>
        BillHeaderDto NewBill(BillType billtype);

        /// <summary>
        /// 产生新的单据
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="refreshparams">Model中BRefreshBillParams==true的属性继承传入参数中对应的属性，BRefreshBillParams由单据模板设置</param>
        BillHeaderDto NewBill(BillType billtype, BillHeaderDto refreshparams);


        /// <summary>
        /// 获取编号动态时间
        /// </summary>
        /// <param name="bill">单据</param>
        string GetBillCode(BillCodeDto bill);

        /// <summary>
        /// 获取账户（币种）
        /// </summary>
        /// <returns></returns>
        List<AcCurrencyDto> GetAccountCurrency();

        /// <summary>
        /// 账户是否在使用中。true-可用；false-不可用，在使用中。
        /// </summary>
        string GetAccounIsUse(string aids, string afullnames);

        /// <summary>
        /// 根据职员ID获取业务人员对象
        /// </summary>
        /// <param name="eid">职员ID</param>
        EmployeeDto GetBtypeEmployeeInfo(int bid, int eid);

        /// <summary>
        /// 功能：获取往来单位相应的应付款信息
        /// </summary>
        YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType);

        /// <summary>
        /// 根据往来单位ID得到往来单位下的默认业务员和往来单位默认的业务员
        /// </summary>
        BtypeDto GetBtypeInfo(int bid);

        /// <summary>
        /// 根据部门ID得到本期应收。
        /// </summary>
        ACBillAtypeDto GetAtypeInfo(int sid, int billType);

        /// <summary>
        /// 获取基础数据信息
        /// </summary>
        /// <param name="typeid">类型编号</param>
        /// <param name="type">类型名称</param>
        object GetBaseData(int typeid, string type);

        /// <summary>
        /// 获得单据界面列权限
        /// </summary>
        DataTable GetBillGridVisibleControlRight(int ModuleID, int EID);

        /// <summary>
        /// 获取单据权限
        /// </summary>
        bool GetBillGridVisibleControlAccurateRight(int BillType, string columname, int EID);

        /// <summary>
        /// 从办卡系统读取会员卡信息
        /// </summary>
        string ReadVipCard(string vipid, bool ischeckvaluecard = false);

        /// <summary>
        /// 验证办卡系统中的会员卡密码
        /// </summary>
        string CheckVipCard(string vipid, string vipcardcode);

        /// <summary>
        /// 获取单据当月天数
        /// </summary>
        /// <param name="bid"></param>
        BtypeMonthDayDto GetBtypeMonthDay(int bid);

        /// <summary>
        /// 单据新增时，只刷新标注UserDefine的属性
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="oldBillHeader"></param>
        /// <param name="newBillHeader"></param>
        void NewBillGetHeaderUserDefine(BillType billType, BillHeaderDto oldBillHeader, BillHeaderDto newBillHeader);

        /// <summary>
        /// 根据商品ID获取商品库存天数
        /// </summary>
        /// <param name="pid"></param>
        int GetPtypeUsefullifeday(int pid);

        /// <summary>
        /// 根据单号获取上一张或下一张单据对象数据集。
        /// </summary>
        /// <param name="billtype">bus表BType字段</param>
        /// <param name="billNumberID">当前单据的ID</param>
        /// <param name="flag">获取当前单据的上一张或下一张单据</param>
        /// <param name="IsIni">true:获取期初单据;false:不获取期初单据</param>
        /// <returns>返回单据的数据集中的第一行。</returns>
        DataTable GetLastOrNextBillInfo(BillType billtype, long billNumberID, int flag, bool IsIni);
    }
}
