/*
 * Prepares the multi-barcode editing page and validates barcodes before they are saved.
 * Initialization copies the product id, unit id, edit flag and entry code from the page parameters
 * into the script context, and builds one row per barcode, marking the row whose code equals the
 * default code as selected. When the default code is null or empty, the list is left empty. The
 * page can call a web method that checks whether any given barcode already belongs to a different
 * product, raising a message exception on the first clash.
 */
using System;
using System.Collections.Generic;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    [NeedLogin]
    public class MultBarCode : ParamsPagerController<MultBarCodePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["Id"] = pageParams.Pid;
            Context["Uid"] = pageParams.Uid;
            string defaultCode = pageParams.Current.DefaultCode;
            if (string.IsNullOrEmpty(defaultCode))
            {
                Context["list"] = new HashObjectList();
            }
            else
            {
                Context["list"] = InsertMultibarcodeData(pageParams.Current, defaultCode);
            }
            Context["ptypeeditmultibarcode"] = pageParams.PtypeeditMultibarcode;
            Context["key"] = pageParams.Uid;

            string entrycode = pageParams.entrycode;
            Context["entrycode"] = entrycode;
        }

        protected IEnumerable<Object> InsertMultibarcodeData(MultCodeDto multibarcode, string defaultEntryCode)
        {
            // With no codes, the default code becomes the only one, so the page shows a single
            // selected row. This writes back into the DTO passed in. For example, a default of
            // "A1" yields [{entrycode:"A1", selected:1}].
            if (multibarcode.Codes == null)
            {
                List<string> entryCodes = new List<string>();
                entryCodes.Add(defaultEntryCode);
                multibarcode.Codes = entryCodes;
                multibarcode.DefaultCode = defaultEntryCode;
            }
            var entryCodesList = new HashObjectList();
            foreach (var code in multibarcode.Codes)
            {
                var item = new HashObject();
                item["entrycode"] = code;
                // Plain string equality, so a code that differs from the default only in case or
                // spacing stays unselected (0).
                if (code == defaultEntryCode)
                {
                    item["selected"] = 1;
                }
                else
                {
                    item["selected"] = 0;
                }
                entryCodesList.Add(item);
            }
            return entryCodesList;
        }

        [WebMethod]
        public void CheckBarcodeReduplicate(int pid, List<string> entryCodes)
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The duplicate check runs only when EqualEntryCode is off. When it is on, the
                // method returns without querying, so the same code is accepted on several
                // products.
                if (!UserConfigSetting.EqualEntryCode)
                {
                    string sql = @"SELECT TOP 1 B.FullName,A.UId FROM dbo.Bas_PType_EntryCode A INNER JOIN dbo.Bas_PType B ON A.PID=B.PID WHERE A.EntryCode=@entrycode AND A.PID <> @PID ";

                    // One query per barcode, excluding rows of the product being edited. The first
                    // barcode found on another product stops the loop.
                    foreach (string barCode in entryCodes)
                    {
                        var param = new SqlDbParameters();
                        param.Add("@entrycode", barCode);
                        param.Add("@PID", pid);
                        var entryCodeChech = ctx.SelectFirstRow(sql, param);
                        if (entryCodeChech != null)
                        {
                            // The message names the barcode and the other product's full name. The
                            // extra phrase is added only when the matching row's UId is not -1.
                            throw new MessageException(string.Format("您所录入的多条码【{0}】与商品【{1}】{2}多条码重复，不能保存，请确认后再试！", barCode, entryCodeChech.GetValue<string>("fullname"), entryCodeChech.GetValue<int>("uid") != -1 ? "多单位处的" : ""));
                        }
                    }
                }
            }
        }
    }
}
