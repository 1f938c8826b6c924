/*
 * Backs the page for editing one serial's details. Initialize puts the page parameters and display
 * flags into the view context. SaveSerialData sends the edited values to saveNormalSerial, which
 * updates the main_CruPTypeSerial rows matching the serial. With mngSerial off, the update also
 * rewrites state, warehouse, partners and the in and out times. With mngSerial on, only remarks,
 * item, cargo space, goods number and the dates change.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using Galbenia.Web.Script;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Stocks.SerialManagement.SerialDeal
{
    public class SerialDealModify1 : ReportBaseController<SerialDealPageParam>
    {
        //序列号明细修改页面
        public override void Initialize()
        {

            base.Initialize();
            //是否专柜
            this.Context["showstate"] = !TelriDor.Web.Config.UserConfigSetting.mngSerial;
            this.Context["show"] = TelriDor.Web.Config.UserConfigSetting.mngSerial;
            if (!TelriDor.Web.Config.UserConfigSetting.mngSerial)
            {
                // sRequired is true only when mngSerial is off and an out time is already present;
                // with mngSerial on it is always false.
                this.Context["sRequired"] = !String.IsNullOrEmpty(pageParams.OutKtypeTime) ? true : false;
            }
            else {
                this.Context["sRequired"] = false;
            }
            this.Context["showitem"] = TelriDor.Web.Config.UserConfigSetting.serialRelation && TelriDor.Web.Config.UserConfigSetting.IsFreeItem;
            this.Context["showcargo"] = TelriDor.Web.Config.UserConfigSetting.serialRelation && TelriDor.Web.Config.UserConfigSetting.mngcargospace;
            this.Context["showgoodsnumber"] = TelriDor.Web.Config.UserConfigSetting.serialRelation && TelriDor.Web.Config.UserConfigSetting.IifUseGoodsNumber;
            // Either the global Costing setting or the page's CostingMethod equal to 3 is enough,
            // as long as serialRelation is on.
            this.Context["showserialrelation"] = TelriDor.Web.Config.UserConfigSetting.serialRelation && (TelriDor.Web.Config.UserConfigSetting.Costing == 3 || pageParams.CostingMethod == 3);
            this.Context["shoproducedate"] = TelriDor.Web.Config.UserConfigSetting.serialRelation && TelriDor.Web.Config.UserConfigSetting.IfUseProduceDate;
            this.Context["showvalidate"] = TelriDor.Web.Config.UserConfigSetting.serialRelation && TelriDor.Web.Config.UserConfigSetting.IfUseValidDate;
            //成本密文
            this.Context["costlimit"] = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE ? null : "****";
            // Comma-separated value=label pairs offered as state choices, a subset of the states
            // the report labels.
            string state = "1=库存中,2=已销售,3=已退货,4=已报损,5=已赠送,15=已拆装出库,31=已其他出库,33=调拨在途,40=委外库存中,41=已委外耗用,42=已委外退货,50=车间库存中,51=已生产耗用";
            this.Context["items"] = state;
            this.Context["SerialDeal"] = pageParams;
        }

        /// <summary>
        /// 获取页面配置，标题等
        /// </summary>
        /// <returns></returns>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "序列号处理"
            };

        }
        /// <summary>
        ///  保存录入数据
        /// </summary>
        /// <param name="serialDto"></param>
        /// <returns></returns>
        [WebMethod]
        public int SaveSerialData(SerialDealPageParam serialDto)
        {
            //对应专柜系统
            return saveNormalSerial(serialDto);
        }

        //保存修改事务
        public int saveNormalSerial(SerialDealPageParam serialDto)
        {
            SqlDbParameters sqlParameters = new SqlDbParameters();
            int iresult = 0;
            string flag = "";
            string commissionstate = "0";
            using (IDbContext dbcontext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string state1 = serialDto.State;
                // flag becomes "1" for states 1, 7 and 25, which the report labels as in stock,
                // consigned stock and repair stock. Every other state, including null, gives "0".
                if (state1 == "1" || state1 == "7" || state1 == "25")
                {
                    flag = "1";
                }
                else
                {
                    flag = "0";
                }
                // These parameters are used by both update statements and are added before the
                // branch.
                sqlParameters.Add("@serial", serialDto.Serial);
                sqlParameters.Add("@Remarks1", serialDto.Remarks1);
                sqlParameters.Add("@Remarks2", serialDto.Remarks2);
                sqlParameters.Add("@itemid", serialDto.ItemID);
                sqlParameters.Add("@cargoid", serialDto.CargoID);
                sqlParameters.Add("@goodsnumber", serialDto.goodsnumber);
                sqlParameters.Add("@producedate", serialDto.ProduceDate);
                sqlParameters.Add("@validdate", serialDto.ValidDate);
                string sql = "";
                if (!TelriDor.Web.Config.UserConfigSetting.mngSerial)
                {
                    // commissionstate is always written as "0" in this branch.
                    sqlParameters.Add("@commissionstate", commissionstate);
                    sqlParameters.Add("@kid", serialDto.KID);
                    sqlParameters.Add("@clientbid", serialDto.clientbid);
                    sqlParameters.Add("@providerbid", serialDto.ProviderbID);
                    sqlParameters.Add("@inktypetime", serialDto.InKtypeTime);
                    sqlParameters.Add("@outktypetime", serialDto.OutKtypeTime);
                    sqlParameters.Add("@state", state1);
                    sqlParameters.Add("@flag", flag);
                    // Rows are matched by serial only, so every row with that serial is changed.
                    sql = @"update main_CruPTypeSerial SET state=@state,kid=@kid,clientbid=@clientbid,
                                providerbid=@providerbid,inktypetime=@inktypetime,outktypetime=@outktypetime,flag=@flag,
                                commissionstate=@commissionstate,Remarks1=@Remarks1,Remarks2=@Remarks2,
                                itemid=@itemid,cargoid=@cargoid,goodsnumber=@goodsnumber,producedate=@producedate,validdate=@validdate
                                where serial = @serial";
                }
                else {
                    sql = @"update main_CruPTypeSerial SET Remarks1=@Remarks1,Remarks2=@Remarks2,
                                itemid=@itemid,cargoid=@cargoid,goodsnumber=@goodsnumber,producedate=@producedate,validdate=@validdate
                                where serial = @serial";
                }
                // The method returns whatever Execute reports for the update.
                iresult = dbcontext.Execute(sql, sqlParameters);
            }
            return iresult;
        }
    }
}
