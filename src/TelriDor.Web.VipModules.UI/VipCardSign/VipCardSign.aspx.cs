/*
 * Drives the member card management report page. Initialize fills the page context with a data
 * source built from pageParams, option lists written as "value=label" strings, permission limits
 * and default dates. The web methods void a card through a stored procedure, blank a card's
 * password, change a card's status, and read card info through the public app service. Each
 * database method opens and disposes its own context. Errors from the database calls are rethrown
 * as exceptions that carry only a generic message.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.Common;
using Galbenia.Web.Script;
using TelriDor.Web.VipModules.Application;
using TelriDor.Web.VipModules.UI.VipCardSign.DataSource;
using TelriDor.DbConnection;
using System.Data;
using JalviTec.ORM;


namespace TelriDor.Web.VipModules.UI.VipCardSign
{
    public class VipCardSign : ReportBaseController<VipCardSignPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Runs after base.Initialize, and the data source is given this page's pageParams.
            this.Context["VipCardSignDataSource"] = new VipCardSignDataSource(this.pageParams);
            Context["DiscountType"] = GetDiscountTypeList();
            Context["AutoOwnerType"] = GetAutoOwnerTypeList();
            // The batch push-card option is the inverse of the card-reader setting, so it is on
            // only when no reader is configured.
            Context["bachpushcard"] = !TelriDor.Web.Config.UserConfigSetting.UseCardReaderEquipment;
            Context["add"] = TelriDor.Web.Config.LimitSetting.LIMIT_VIP_CARD_ADD;
            Context["mod"] = TelriDor.Web.Config.LimitSetting.LIMIT_VIP_CARD_MODIFY;
            Context["del"] = TelriDor.Web.Config.LimitSetting.LIMIT_VIP_CARD_DELETE;
            // "cz" is controlled by the same add-card limit as "add".
            Context["cz"] = TelriDor.Web.Config.LimitSetting.LIMIT_VIP_CARD_ADD;
            Context["deal"] = TelriDor.Web.Config.LimitSetting.LIMIT_VIP_CARD_STATUS_MODIFY;
            Context["cardset"] = TelriDor.Web.Config.LimitSetting.LIMIT_VIP_CARD_CATEGORY_MODIFY;
            Context["billadd"] = TelriDor.Web.Config.LimitSetting.LIMIT_VIPCZ_BILL;
            Context["modipass"] = TelriDor.Web.Config.LimitSetting.LIMIT_VIP_CARD_MODIFYPSW;
            // This page always sets isT9 to false.
            Context["isT9"] = false;
            Context["ListItems"] = this.GetDropOrderList();
            Context["CreateDate"] = TelriDor.Web.Config.StypeMonthProcSetting.MonthProcDate;
            Context["EndDate"] = TelriDor.Web.Config.UserConfigSetting.NowDate;
            Context["isPrint"] = TelriDor.Web.Config.LimitSetting.LIMIT_VIPCARDSET_PRINT;
            Context["isExport"] = TelriDor.Web.Config.LimitSetting.LIMIT_VIPCARDSET_EXPORT;
        }

        private string GetDropOrderList()
        {
            // Comma-separated field=label pairs; keys with the "A." prefix name columns through
            // that alias, and the others are bare column names.
            return @"vipcardcode=会员卡号,zt=会员卡状态,typename=会员卡类型,busercode=结算单位编号,bfullname=结算单位名称,bname=持卡人,iscz=会员储值,balancechargemoney=储值余额,IniChargeMoney=期初储值金额,AccumulateChargeMoney=累计储值金额,beginmoney=初始消费金额,ljtotal=累计消费金额,jfyemoney=积分余额,discounttype=商品折扣,ename=发卡人,createdate=签发日期,enddate=有效期至,A.sex=性别,A.birthday=生日,A.tel=手机,A.idcard=证件号,A.postcode=邮编,A.Address=通讯地址,A.trade=从事行业,comment=备注";
        }
        /// <summary>
        /// 折扣类型
        /// </summary>
        /// <returns></returns>
        public static string GetDiscountTypeList()
        {
            // Codes run from 0 to 10: 0 means no discount, 1–4 are preset discounts, 5–9 are
            // member prices, and 10 uses the card type's discount.
            return @"0=无优惠,1=预设折扣1,2=预设折扣2,3=预设折扣3,4=预设折扣4,5=会员价1,6=会员价2,7=会员价3,8=会员价4,9=会员价5,10=卡类型折扣";

        }
        /// <summary>
        /// 车号类型
        /// </summary>
        /// <returns></returns>
        public static string GetAutoOwnerTypeList()
        {
            // Code 0 has an empty label, so it shows as a blank choice.
            return "0=,1=公车,2=私车";
        }

        /// <summary>
        /// 作废会员卡
        /// </summary>
        /// <param name="nid"></param>
        /// <returns></returns>
        [WebMethod]
        public int DelVipCard(string nid)
        {
            int re = 0;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParameter = new SqlDbParameters();
                dbParameter.Add("@nid", nid);
                try
                {
                    // re receives the procedure's return value; any failure is replaced by a
                    // generic exception.
                    re = dbContext.ExecuteReturnValueProcedure("Gp_DelVipCardNo", dbParameter);
                }
                catch (Exception ex)
                {
                    throw new  Exception("执行算法出错！");
                }
                return re;
            }
        }

        /// <summary>
        /// 清除卡密码
        /// </summary>
        /// <param name="vipcardtypeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string ClearPassWord(string vipcardtypeid)
        {
            // The parameter is named vipcardtypeid, but it is matched against Bas_VipCard.ID and
            // the password is set to an empty string.
            string sql = "UPDATE dbo.Bas_VipCard SET PassWord='' WHERE ID=@vipcardtypeid";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParameter = new SqlDbParameters();
                dbParameter.Add("@vipcardtypeid", vipcardtypeid);
                try
                {
                    dbContext.Execute(sql, dbParameter);
                }
                catch (Exception ex)
                {
                    throw new System.Exception("操作出错！");
                }
                // Success is reported as a message string, not a return code.
                return "操作成功！";
            }

        }

        /// <summary>
        /// 停用、启用、挂失、取消挂失
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        [WebMethod]
        public string DealVipCard(string vipcardid, int flag)
        {
            string sql = string.Empty;
            //开启停用时提示先判断是什么状态，挂失状态  以免误判
            sql = "SELECT deleted FROM dbo.Bas_VipCard WHERE ID=@vipcardid";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParameter = new SqlDbParameters();
                dbParameter.Add("@vipcardid", vipcardid);
                var data = dbContext.Select(sql, dbParameter);
                // If no row matches, the checks are skipped and the update below still runs, which
                // affects zero rows.
                if (data != null && data.Count != 0)
                {
                    // A loss report (flag 3) on a card already at 3 is refused, as is a re-enable
                    // (flag 0) on a card that is not at 2.
                    if (flag == 3 && data[0].GetValue<int>("deleted") == 3)
                    {
                        return "该会员卡处于挂失状态，不需要再挂失!";
                    }
                    else if (flag == 0 && data[0].GetValue<int>("deleted") != 2)
                    {
                        return "对处于停用状态下的会员卡才能启用!";
                    }
                    else if (flag == 1)
                    {
                        if (data[0].GetValue<int>("deleted") != 3)
                        {
                            return "取消挂失，只能对处于挂失状态下的卡进行!";
                        }
                        else
                        {
                            // 取消挂失，改变处理状态为0
                            flag = 0;
                        }
                    }
                    else if (flag == 2 && data[0].GetValue<int>("deleted") == 2)
                    {
                        return "该会员卡处于停用状态，不需要再停用!";
                    }
                }
                //修改
                sql = "UPDATE dbo.Bas_VipCard SET Deleted = @flag WHERE ID=@vipcardid";
                // A second parameter set is built for the update rather than reusing the one from
                // the select.
                var dbParameter2 = new SqlDbParameters();
                dbParameter2.Add("@flag", flag);
                dbParameter2.Add("@vipcardid", vipcardid);
                try
                {
                    dbContext.Execute(sql, dbParameter2);
                }
                catch (Exception ex)
                {
                    throw new System.Exception("操作出错！");
                }
                return "操作成功！";
            }

        }

        /// <summary>
        /// 读卡
        /// </summary>
        /// <param name="vipid"></param>
        /// <returns></returns>
        [WebMethod]
        public string ReadVipCardInfo(string vipid)
        {
            // Resolves the concrete PublicAppService through the Manger field and passes false as
            // ReadVipCard's second argument.
            IPublicAppService publicAppService = Manger.Resolve<PublicAppService>();
            return publicAppService.ReadVipCard(vipid, false);

        }

        /// <summary>
        /// Initialised from IocManager.Instance when the page object is created, so ReadVipCardInfo
        /// can use it.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;
        /// <summary>
        /// 会员卡信息建立权限
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            // The page ID is the key under which the page's access limit is defined.
            return new ReportPageInfo() { PageID = "LIMIT_QP_VIPCARDSET", PageTitle = "会员卡信息管理" };
        }

    }
}
