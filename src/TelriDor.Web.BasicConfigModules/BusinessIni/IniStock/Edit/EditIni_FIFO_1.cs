/*
 * Backs the page that edits an opening stock entry for one product (PID) and one stock record
 * (KID), and answers client-side web method calls for it. Initialize parses both ids from the page
 * parameters. It then loads the bill and fills Context with edit flags, the product's auxiliary
 * units and a serial-count message. The PID and KID fields it sets are later read by FormEnable,
 * GetPtypeUnitsList and AllowNegativeStock. Save forces FIFOStyle to 1 and hands the input to the
 * stock app service, turning validation failures into a result object. CheckSerial queries whether
 * a serial already exists, ignoring serials the client has marked as deleted.
 */
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.DataValidate;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Data;
using System.Linq;
using System;
using TelriDor.Web.BillPublicService.Common;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using JalviTec.ORM;
namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Edit
{
    public class EditIni_FIFO_1 : IocResolvePage<IniStockPageAction>
    {
        /// <summary>
        /// PID and KID stay 0 until Initialize parses them, so the helpers that read these fields
        /// depend on Initialize having run first.
        /// </summary>
        public int PID;
        public int KID;
        public IIniStockAppService IniStockAppService { get; }

        public IPublicAppService PublicAppService { get; }
        public EditIni_FIFO_1()
        {
            // Services are resolved in the constructor, so they are ready before Initialize uses
            // them.
            this.IniStockAppService = Resolve<IIniStockAppService>();
            this.PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // int.Parse throws if the parameter is missing or not numeric, so a page opened
            // without pid or kid fails here.
            PID = int.Parse(pageParams["pid"].ToString());
            KID = int.Parse(pageParams["kid"].ToString());
            Context["BillDataSource"] = IniStockAppService.LoadBill(PID, KID);
            // FormEnable reads PID and KID, so it has to come after both are parsed.
            this.FormEnable();
            Context["ptypeunitslist"] = GetPtypeUnitsList();
            Context["lblSerialInfo"] = this.GetSerialInfo(PID, KID);
            // An empty string lets the price show, while "****" masks it when the cost-price limit
            // setting is off.
            Context["Ptypprice_rep"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["ifshowserial"] = false;
            Context["SerialPanelRun"] = false;
        }

        [WebMethod]
        public bool FloatNum(int PID)
        {
            return TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils.FloatNum(PID);
        }

        private void FormEnable()
        {
            // The form is editable only when the value from GetIniKflag for this KID converts to
            // false and the cost-price limit setting is on.
            bool enabled = !Convert.ToBoolean(TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils.GetIniKflag(KID)) && LimitSetting.LIMIT_CHECKCOSTPRICE;
            bool floatnum = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils.FloatNum(PID);
            Context["floatnum"] = floatnum;
            // The float quantity field is editable only when the product allows fractional
            // quantities and the form itself is enabled.
            if (floatnum)
            {
                Context["floatqty_e"] = enabled;
            }
            else
            {
                Context["floatqty_e"] = false;
            }
            Context["IsEnabled"] = enabled;
            Context["IsReadOnly"] = !enabled;

            // SerialEnable is true exactly when the ifserial parameter is "0".
            Context["SerialEnable"] = (pageParams["ifserial"].ToString() == "0" ? 1 : 0) != 0;
        }

        private string GetSerialInfo(int PID, int KID)
        {
            // With serial management off, no query runs and the message is empty.
            if (UserConfigSetting.mngSerial)
            {
                // A product flagged with IfSerial returns two count rows, one for State 1 and one
                // for State 7. Any other product returns a single -1 row.
                string queryString = @" IF EXISTS(SELECT TOP 1 1 FROM dbo.bas_ptype WHERE PID = @PID AND IfSerial = '1')
                                BEGIN
	                                SELECT COUNT(1) AS 'count' FROM dbo.Main_InitPtypeSerial WHERE PID=@PID AND KID=@KID AND State = 1
	                                UNION ALL
	                                SELECT COUNT(1) AS 'count' FROM dbo.Main_InitPtypeSerial WHERE PID=@PID AND KID=@KID AND State = 7
                                END
                                ELSE
                                BEGIN
	                                SELECT -1
                                END";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var sqlParameters = new SqlDbParameters
                    {
                        {"@KID", KID},
                        {"@PID", PID}
                    };
                    var helper = db.Select(queryString, sqlParameters);

                    // Only the two-row case builds a message. For example, counts 3 and 2 give a
                    // total of 5. The single -1 row gives an empty string.
                    return helper.Count() == 2 ? string.Format("该商品当前仓库总序列号个数：{0}个", (int.Parse(helper[0]["count"].ToString()) + int.Parse(helper[1]["count"].ToString())))
                                               : string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取商品对应有效辅助单位
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetPtypeUnitsList()
        {
            IHashObjectList dt = new HashObjectList();
            // Returns only RateType 0 units that are in use for this product, with the base unit
            // ordered first.
            string sqlString = string.Format(@"select u.FullName,t.RateType,t.UnitRate, t.IsBaseUnit , t.uid
                from Bas_PType_Unit as u
                inner join Bas_PType_Unit_Assist as t on u.uid=t.uid
                inner join bas_ptype p on p.pid = t.pid
                where p.pid = @pid and t.pid=@pid AND t.RateType = 0 AND t.IsUse = 1
                order by  t.IsBaseUnit desc");
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlParameters = new SqlDbParameters()
                {
                    {"@pid", PID }
                };
                dt = db.Select(sqlString, sqlParameters);

            }
            return dt;
        }

        /// <summary>
        /// 判断负库存是否能入库
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool AllowNegativeStock()
        {
            using (IDbContext Context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var _param = new SqlDbParameters()
                {
                    {"@kid", KID}
                };
                DataTable _dt = Context.QueryDataTable("SELECT AllowNegativeStock FROM bas_stock WHERE kid=@kid", _param);
                // A null table or a stored "0" means negative stock is refused. Any other value
                // allows it.
                if (_dt == null || _dt.Rows[0]["AllowNegativeStock"].ToString() == "0")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 判断是否能修改期初
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CanModifyIni()
        {
            bool canModifyIni = false;
            // IsOpen is 1 when the user's config value for ConfigNo 1 is null or '0', and 0
            // otherwise, scoped to the current SID.
            string sqlComm = "SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (IDbContext _Context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var _param = new SqlDbParameters()
                {
                    {"@SID", UserInfoSetting.SID}
                };
                canModifyIni = _Context.QueryFirstOrDefault<bool>(sqlComm, _param);
            }
            return canModifyIni;
        }

        [WebMethod]
        [MethodAuthority("save")]
        public BillResultOutput Save(IniStockInput inistock)
        {
            try
            {
                // FIFOStyle is overwritten here, so whatever value the client sent is ignored.
                inistock.FIFOStyle = 1;
                // PtypeUnits is parsed as a decimal conversion rate. A FormatException from that
                // parse is not caught below and propagates.
                return this.IniStockAppService.Save(inistock, decimal.Parse(inistock.PtypeUnits));
            }
            catch (ValidationException ex)
            {
                // Errors from every invalid object are flattened into one list and returned as a
                // failed result instead of being thrown.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult(); ;
            }
        }

        /// <summary>
        /// 辅助单位转换率
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        [WebMethod]
        public Decimal NqtyRate(int PID)
        {
            return TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils.GetNqtyRate(PID);
        }

        [WebMethod]
        public string CheckSerial(string curserial, string delserials)
        {
            string ret = "";
            using (IDbContext Context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlParameters = new SqlDbParameters()
                {
                    {"@curserial", curserial ?? ""}
                };
                string sqlstr = "";
                // Deleted serials arrive as one string joined by a fixed separator character and
                // are split back apart here.
                string[] arr = delserials.Split((char)0x044f);
                for (int i = 0; i < arr.Length; i++)
                {
                    // Each serial gets its own parameter (@del0, @del1, …), so no serial text is
                    // placed into the SQL itself.
                    sqlstr = sqlstr + "@del" + i + ",";
                    sqlParameters.Add("@del" + i, arr[i]);
                }
                // Removes the trailing comma left by the loop.
                sqlstr = sqlstr.Substring(0, sqlstr.Length - 1);
                string sql = "SELECT Serial FROM Main_InitPtypeSerial WHERE Serial=@curserial";
                // An empty delserials splits into one empty entry. In that case the NOT IN filter
                // is skipped and the query checks only the current serial.
                if (!(arr.Length == 1 && arr[0] == "")) {
                    sql += string.Format(" and serial not in({0})", sqlstr);
                }
                // Returns the matching serial when it already exists outside the deleted set, so a
                // non-empty result signals a duplicate.
                ret = Context.QueryFirstOrDefault<string>(sql, sqlParameters);
            }
            return ret;
        }
    }
}
