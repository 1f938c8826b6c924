/*
 * Backs the bill number settings page. Initialize reads the bill type and name from the page
 * parameters and puts the current prefix and fifteen code segments into Context for the page to
 * render. The web methods then save the settings, build a preview code, and check whether a prefix
 * is free. Every database access opens its own context from the factory resolved through
 * IocInstance and disposes it in a using block. The preview joins code segments returned by a
 * stored procedure, adds a padded sample serial, swaps placeholder tokens for sample codes from
 * base tables, and puts a prefix in front.
 */
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillCodes
{
    /// <summary>
    /// 单据编码设置页面
    /// </summary>
    public class BillNumberSetting : DbPage
    {
        public override void Initialize()
        {
            base.Initialize();
            //从前台得到单据类型。
            int billType = pageParams.GetValue<int>("billtype");
            Context["BillName"] = pageParams.GetValue<string>("billname");
            Context["BillType"] = billType;
            // GetPrefix uses the Sys_CodeConfig prefix when it is non-blank and otherwise falls
            // back to Sys_BillName, so the page shows a prefix even before the bill type has saved
            // settings.
            Context["Prefix"] = GetPrefix(billType);//获取前缀
            // GetBillNumSettings always returns exactly fifteen items, so the page can bind
            // fifteen slots whether or not settings exist.
            Context["Codes"] = GetBillNumSettings(billType);//绑定硕数据集
        }

        /// <summary>
        /// 单据编码设置保存按钮
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int Save(BillCodeOptions options)
        {
            // Null prefix and code values are sent as empty strings through AsEmptyIfNull, so the
            // procedure gets all sixteen text inputs even when the page leaves some slots blank.
            SqlDbParameters parms = new SqlDbParameters();
            parms.Add("@chvOperatorID", SessionManager.EID);
            parms.Add("@chvBilltype", options.BillType);
            parms.Add("@chvPrefix", options.Prefix.AsEmptyIfNull());
            parms.Add("@chvCode1", options.Code1.AsEmptyIfNull());
            parms.Add("@chvCode2", options.Code2.AsEmptyIfNull());
            parms.Add("@chvCode3", options.Code3.AsEmptyIfNull());
            parms.Add("@chvCode4", options.Code4.AsEmptyIfNull());
            parms.Add("@chvCode5", options.Code5.AsEmptyIfNull());
            parms.Add("@chvCode6", options.Code6.AsEmptyIfNull());
            parms.Add("@chvCode7", options.Code7.AsEmptyIfNull());
            parms.Add("@chvCode8", options.Code8.AsEmptyIfNull());
            parms.Add("@chvCode9", options.Code9.AsEmptyIfNull());
            parms.Add("@chvCode10", options.Code10.AsEmptyIfNull());
            parms.Add("@chvCode11", options.Code11.AsEmptyIfNull());
            parms.Add("@chvCode12", options.Code12.AsEmptyIfNull());
            parms.Add("@chvCode13", options.Code13.AsEmptyIfNull());
            parms.Add("@chvCode14", options.Code14.AsEmptyIfNull());
            parms.Add("@chvCode15", options.Code15.AsEmptyIfNull());
            parms.Add("@returnValue", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                db.Execute("GP_SETCODESAVE", parms, commandType: System.Data.CommandType.StoredProcedure);
                // The output parameter holds the procedure's result only after Execute returns, so
                // it is read after the call and inside the same using block.
                return parms.Get<int>("@returnValue");
            }
        }

        /// <summary>
        /// 获取编码
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        private List<BillCodeItem> GetBillNumSettings(int billType)
        {
            SqlDbParameters parms = new SqlDbParameters();
            parms.Add("@chvOperatorID", SessionManager.EID);
            parms.Add("@chvBilltype", billType);
            IHashObjectList list = new HashObjectList();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                list = db.Select("GP_GETSETCODE", parms, commandType: System.Data.CommandType.StoredProcedure);
            }
            var codes = new List<BillCodeItem>();
            // With no saved row the defaults are built: the first slot gets the date pattern, and
            // the loop from 1 to 14 adds fourteen empty slots, fifteen in all.
            if (list == null || list.Count == 0)
            {
                codes.Add(new BillCodeItem { code = "YYYY年MM月DD日" });
                for (int i = 1; i < 15; i++)
                {
                    codes.Add(new BillCodeItem { code = string.Empty });
                }
                return codes; //如果数据集不存在，则直接返回默认的15个编码
            }

            // Only the first row is read, and columns are matched by name, so i = 0 reads "code1"
            // and i = 14 reads "code15".
            for (int i = 0; i < 15; i++)
            {
                codes.Add(new BillCodeItem { code = list[0].GetValue<string>("code" + (i + 1)) });
            }

            return codes;

        }

        /// <summary>
        /// 获取编码预览
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetPreviewBillCode(BillCodeOptions options)
        {
            // The preview procedure gets only the fifteen code segments; the prefix and bill type
            // are applied later in this method.
            SqlDbParameters parms = new SqlDbParameters();
            parms.Add("@code1", options.Code1.AsEmptyIfNull());
            parms.Add("@code2", options.Code2.AsEmptyIfNull());
            parms.Add("@code3", options.Code3.AsEmptyIfNull());
            parms.Add("@code4", options.Code4.AsEmptyIfNull());
            parms.Add("@code5", options.Code5.AsEmptyIfNull());
            parms.Add("@code6", options.Code6.AsEmptyIfNull());
            parms.Add("@code7", options.Code7.AsEmptyIfNull());
            parms.Add("@code8", options.Code8.AsEmptyIfNull());
            parms.Add("@code9", options.Code9.AsEmptyIfNull());
            parms.Add("@code10", options.Code10.AsEmptyIfNull());
            parms.Add("@code11", options.Code11.AsEmptyIfNull());
            parms.Add("@code12", options.Code12.AsEmptyIfNull());
            parms.Add("@code13", options.Code13.AsEmptyIfNull());
            parms.Add("@code14", options.Code14.AsEmptyIfNull());
            parms.Add("@code15", options.Code15.AsEmptyIfNull());
            IHashObjectList list = new HashObjectList();
            IHashObject HashObject = new HashObject();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var entity = db.Select("Web_PreviewBillCode", parms, commandType: System.Data.CommandType.StoredProcedure);
                // An empty list takes the place of a null result, so FirstOrDefault below yields
                // null and the loop falls back to an empty HashObject, leaving a preview made of
                // the serial alone.
                if (entity == null)
                {
                    entity = new HashObjectList();
                }
                list = entity;
                HashObject = db.SelectFirstRow("SELECT Value FROM Sys_Userconfig WHERE ConfigName='flowlen'");
            }
            // The flowlen value from Sys_Userconfig sets how long the sample serial is.
            var sLen = HashObject.GetValue<int>("value");  //单据流水号长度  
            var sCutSplit = new BillUtils().BillCodeSplit();  //获取单据编码分割符
            // With a one-character separator "-" and sLen = 4, PadRight(7, '0') gives "-000000"
            // and PadRight(8, '1') gives "-0000001"; a separator longer than sLen + 4 is left
            // unpadded.
            var sFlowNum = sCutSplit.PadRight(sLen + 3, '0').PadRight(sLen + 4, '1');            
            var builder = new StringBuilder();
            //这里目的是，如果前台传的格式和以前不同，可以传一次获取前台重新配置的单据编码格式
            foreach (var item in list.FirstOrDefault() ?? new HashObject())
            {
                // The values of the first row are concatenated in the order the row enumerates
                // them, with no separator between them.
                builder.Append(item.Value);
            }
            builder.Append(sFlowNum);//单据流水号
            string sBillCodePreview = builder.ToString();
            // These start empty so that a placeholder with no matching base-table row is replaced
            // by nothing rather than left in the preview.
            var code0 = string.Empty;
            var code1 = string.Empty;
            var code2 = string.Empty;
            var code3 = string.Empty;
            var code4 = string.Empty;
            var code5 = string.Empty;
            SqlDbParameters parms1 = new SqlDbParameters();
            parms1.Add("@etypeID", SessionManager.EID);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The #EE# sample is the current operator's own employee code; the other samples
                // take the first row with sonnum = 0 from each table.
                var codeitem1 = db.SelectFirstRow("SELECT UserCode FROM dbo.Bas_Employee WHERE EID= @etypeID", parms1);
                if (codeitem1 != null)
                {
                    code0 = codeitem1.GetValue<string>("usercode").AsEmptyIfNull();
                }
                // TOP 1 has no ORDER BY here, so the sample is whichever matching row the database
                // returns first.
                var code1Item = db.SelectFirstRow("SELECT TOP 1  UserCode FROM dbo.Bas_Stock WHERE sonnum=0");
                if (code1Item != null)
                {
                    code1 = code1Item.GetValue<string>("usercode").AsEmptyIfNull();
                }
                var code2Item = db.SelectFirstRow("SELECT TOP 1  UserCode FROM dbo.Bas_SType WHERE sonnum=0");
                if (code2Item != null)
                {
                    code2 = code2Item.GetValue<string>("usercode").AsEmptyIfNull();
                }
                var code3Item = db.SelectFirstRow("SELECT TOP 1  UserCode FROM dbo.Bas_Department WHERE sonnum=0");
                if (code3Item != null)
                {
                    code3 = code3Item.GetValue<string>("usercode").AsEmptyIfNull();
                }
                var code4Item = db.SelectFirstRow("SELECT TOP 1  UserCode FROM dbo.Bas_BType WHERE sonnum=0 and IsClient=1");
                if (code4Item != null)
                {
                    code4 = code4Item.GetValue<string>("usercode").AsEmptyIfNull();
                }
                var code5Item = db.SelectFirstRow("SELECT TOP 1  UserCode FROM dbo.Bas_Workshop WHERE sonnum=0");
                if (code5Item != null)
                {
                    code5 = code5Item.GetValue<string>("usercode").AsEmptyIfNull();
                }
            }
            // Each token is swapped for its sample code, for example #KK# for the stock code and
            // #WLDW# for the client unit code; tokens missing from the preview are unaffected.
            sBillCodePreview = sBillCodePreview.Replace("#EE#", code0).Replace("#KK#", code1).Replace("#SS#", code2).Replace("#BM#", code3).Replace("#WLDW#", code4).Replace("#CJ#", code5);
            SqlDbParameters parms2 = new SqlDbParameters();
            parms2.Add("@chvBilltype", options.BillType);
            var sqlwhere = @"select prefix from Sys_CodeConfig where BillType = @chvBilltype";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The prefix is chosen in this order: the prefix passed from the page, then a
                // non-blank prefix saved in Sys_CodeConfig, then the value from
                // ApplicationUtil.CheckBillInfo; in each case the separator joins it to the rest.
                if (string.IsNullOrEmpty(options.Prefix))
                {
                    var item = db.SelectFirstRow(sqlwhere.ToString(), parms2);
                    if (!(item == null) && !string.IsNullOrWhiteSpace(item.GetValue<string>("prefix").AsEmptyIfNull()))
                    {
                        sBillCodePreview = item.GetValue<string>("prefix").AsEmptyIfNull() + sCutSplit + sBillCodePreview;
                    }
                    else
                    {
                        sBillCodePreview = ApplicationUtil.CheckBillInfo(options.BillType, 2, 1) + sCutSplit + sBillCodePreview;
                    }
                }
                else
                {
                    sBillCodePreview = options.Prefix + sCutSplit + sBillCodePreview;
                }
            }
            return sBillCodePreview;
        }

        /// <summary>
        /// 检查单据前缀是否可用
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        [WebMethod]
        public bool GetBillCodePrefix(BillCodeOptions options)
        {
            // The result stays false unless both lookups below find no row.
            var isContinue = false;
            var sqlwhereStr = "SELECT TOP 1  Prefix FROM dbo.Sys_CodeConfig WHERE Prefix = @prefix";
            // The Sys_CodeConfig lookup has no bill type filter, so a prefix saved for any bill
            // type, this one included, makes the result false; the Sys_BillName lookup skips the
            // current bill type, so its own default prefix does not count.
            var sqlwhereStr1 = "SELECT TOP 1  Prefix FROM dbo.Sys_BillName WHERE  Prefix= @Prefix and Billtype !=@billtype ";
            SqlDbParameters parms2 = new SqlDbParameters();
            parms2.Add("@prefix", options.Prefix);
            parms2.Add("@billtype", options.BillType);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Both queries share one parameter set; the first one uses only @prefix.
                var entity = db.SelectFirstRow(sqlwhereStr.ToString(), parms2);
                var entity1 = db.SelectFirstRow(sqlwhereStr1.ToString(), parms2);
                if (entity == null && entity1 == null)
                {
                    isContinue = true;
                }
            }
            return isContinue;
        }




        /// <summary>
        /// 获取单据的前缀
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetPrefix(int billType)
        {
            // The result is empty when neither table has a row for the bill type.
            string prefix = "";
            SqlDbParameters parms2 = new SqlDbParameters();
            parms2.Add("@chvBilltype", billType);
            var sqlwhereStr = "select prefix from Sys_CodeConfig where BillType = @chvBilltype";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var item = db.SelectFirstRow(sqlwhereStr.ToString(), parms2);
                // A blank or whitespace-only prefix in Sys_CodeConfig counts as absent and falls
                // through to Sys_BillName, whose value is returned as found, even if blank.
                if (!(item == null) && !string.IsNullOrWhiteSpace(item.GetValue<string>("prefix").AsEmptyIfNull()))
                {
                    prefix = item.GetValue<string>("prefix").AsEmptyIfNull();
                }
                else
                {
                    sqlwhereStr = "select prefix from Sys_BillName where BillType = @chvBilltype";
                    item = db.SelectFirstRow(sqlwhereStr.ToString(), parms2);
                    if (item != null)
                    {
                        prefix = item.GetValue<string>("prefix").AsEmptyIfNull();
                    }
                }
            }
            return prefix;
        }
    }
}
