/*
 * Defines the key names used in bill field hashes. It also builds, from an embedded BillInfo.xml
 * resource, a table that maps each bill id to the fields an operator may configure. Each read of
 * BillFieldTable parses the resource again and uses version, double-unit, foreign-currency and POS
 * settings to decide which fields are kept and whether they start checked and read-only.
 * bindBillField turns each kept field into a hash under those keys.
 */
using System.Collections;
using System.Reflection;
using System.Xml;
using Galbenia.Web.Script;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Config;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserConfigurations
{
    /// <summary>
    /// 单据栏位相关常量
    /// </summary>
    public static class BillFieldInfo
    {
        /// <summary>
        /// These keys match the column aliases selected by BillControlRightHelper, so lists from
        /// either source use the same names.
        /// </summary>
        public const string FIELD_NAME = "name";
        public const string FIELD_FIELD = "field";
        public const string FIELD_CHECKED = "checked";
        public const string FIELD_READONLY = "readonly";
        public const string FIELD_ISOMERISM = "isomerism";
        /// <summary>
        /// 获得单据可配置栏位列表
        /// </summary>
        public static Hashtable BillFieldTable
        {
            get
            {
                // A new Hashtable is built on every get, so each caller gets its own instance,
                // built from the settings in force at that moment.
                Hashtable ht = new Hashtable();
                string[] filedName = new string[3] { FIELD_NAME, FIELD_FIELD, FIELD_CHECKED };
                XmlDocument document = new XmlDocument();
                XmlReader reader = XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelriDor.Web.BasicConfigModules.SysManage.UserConfigurations.BillInfo.xml"));
                document.Load(reader);
                XmlNode root = document.DocumentElement;
                // Each child of the root is one bill. Its id attribute becomes the key, its first
                // child lists the display names and its last child the matching field values; both
                // are comma-separated and paired by position.
                for (int i = 0; i < root.ChildNodes.Count; i++)
                {
                    XmlNode node = root.ChildNodes[i];
                    string key = node.Attributes["id"].Value;
                    string billname = node.Attributes[FIELD_NAME].Value;
                    string[] fileldTxts = node.FirstChild.InnerText.Split(',');
                    string[] fileldValues = node.LastChild.InnerText.Split(',');
                    IHashObjectList fileds = new HashObjectList();

                    // The loop runs over the display names, so the value list must hold at least
                    // as many entries.
                    for (int j = 0; j < fileldTxts.Length; j++)
                    {
                        // On S1 or S3 versions, locknumber is left out of bills 300 and 313down
                        // before any other rule runs.
                        if ((VersionInfo.IsS1OrS3Version() &&
                            key == "300" &&
                            ApplicationUtil.CheckExists(fileldValues[j], "locknumber")
                            ) ||
                            (VersionInfo.IsS1OrS3Version() &&
                            key == "313down" &&
                            ApplicationUtil.CheckExists(fileldValues[j], "locknumber"))
                            )
                        {
                            continue;
                        }

                        // Without double units the conversionrelationship field is dropped for
                        // every bill.
                        if (!UserConfigSetting.DoubleUnit && fileldValues[j].Equals("conversionrelationship"))
                            continue;

                        // The branches are tried in order and the first match decides.
                        // virtualstockqty and locknumber are added unchecked and editable; every
                        // other added field starts checked and read-only. A field that matches no
                        // branch is left out.
                        if (ApplicationUtil.CheckExists(fileldValues[j], "virtualstockqty,locknumber"))
                        {
                            fileds.Add(bindBillField(key, fileldTxts[j], fileldValues[j], false, false));
                        }
                        else if (ApplicationUtil.CheckExists(key.ToString(), "205,57"))
                        {
                            fileds.Add(bindBillField(key, fileldTxts[j], fileldValues[j], true, true));
                        }
                        else if (key == "215")
                        {
                            // For bill 215 the POS code and name fields are kept only when POS is
                            // started; e.g. with IsPosStart false, posusercode is skipped while
                            // every other 215 field is added.
                            if (ApplicationUtil.CheckExists(fileldValues[j], "posusercode,posfullname"))
                            {
                                if (UserConfigSetting.IsPosStart)
                                {
                                    fileds.Add(bindBillField(key, fileldTxts[j], fileldValues[j], true, true));
                                }
                            }
                            else
                            {
                                fileds.Add(bindBillField(key, fileldTxts[j], fileldValues[j], true, true));
                            }
                        }
                        else if (ApplicationUtil.CheckExists(key.ToString(), "187,188") && ApplicationUtil.CheckExists(fileldValues[j], "total,msaleprice,curmsaleprice"))
                        {
                            fileds.Add(bindBillField(key, fileldTxts[j], fileldValues[j], true, true));
                        }
                        else if (UserConfigSetting.DoubleUnit)
                        {
                            // With foreign currency on, or for bill 14, every field is kept;
                            // otherwise the tax and total fields are dropped.
                            if (UserConfigSetting.IsForeignCurrency || key == "14")
                            {
                                fileds.Add(bindBillField(key, fileldTxts[j], fileldValues[j], true, true));
                                continue;
                            }
                            else if (ApplicationUtil.CheckExists(fileldValues[j], "taxmoney,taxtotal,total,discounttotal"))
                            {
                                continue;
                            }
                            fileds.Add(bindBillField(key, fileldTxts[j], fileldValues[j], true, true));
                        }
                        else if (ApplicationUtil.CheckExists(key.ToString(), "16Out,16In") && !ApplicationUtil.CheckExists(fileldValues[j], "unit,qty,nsaleprice,unitrate,nunit,nqty,customassistantunit"))
                        {
                            fileds.Add(bindBillField(key, fileldTxts[j], fileldValues[j], true, true));
                        }
                        else if (ApplicationUtil.CheckExists(key.ToString(), "17,21,187,188,201,202,9,14,87,71,88,72,16,127") && !ApplicationUtil.CheckExists(fileldValues[j], "unit,mqty,msaleprice,curmsaleprice,unitrate,nunit,nqty"))
                        {
                            fileds.Add(bindBillField(key, fileldTxts[j], fileldValues[j], true, true));
                        }
                        else if (ApplicationUtil.CheckExists(key.ToString(), "165,166Out,166In,167,168,169,170,171,172Out,172In,173,174,175") && !ApplicationUtil.CheckExists(fileldValues[j], "unit,mqty,msaleprice,curmsaleprice"))
                        {
                            fileds.Add(bindBillField(key, fileldTxts[j], fileldValues[j], true, true));
                        }
                        else if (!ApplicationUtil.CheckExists(key.ToString(), "17,21,187,188,201,202,9,14,87,71,88,72,16,127,16Out,16In,205") && !UserConfigSetting.DoubleUnit && !ApplicationUtil.CheckExists(fileldValues[j], "unit,qty,nsaleprice,unitrate,nunit,nqty,stockqty,countqty,stocknqty,countnqty"))
                        {
                            if (UserConfigSetting.IsForeignCurrency || !ApplicationUtil.CheckExists(fileldValues[j], "taxmoney,taxtotal,total,discounttotal"))
                            {
                                fileds.Add(bindBillField(key, fileldTxts[j], fileldValues[j], true, true));
                            }
                        }
                    }
                    ht[key] = fileds;
                }
                return ht;
            }
        }

        /// <summary>
        /// The bill id is stored under keyid, next to the four field keys.
        /// </summary>
        private static IHashObject bindBillField(string billid, string fieldName, string fieldValue, bool ischeck, bool readOnly)
        {
            HashObject field = new HashObject();
            field["keyid"] = billid;
            field[FIELD_NAME] = fieldName;
            field[FIELD_FIELD] = fieldValue;
            field[FIELD_CHECKED] = ischeck;
            field[FIELD_READONLY] = readOnly;
            return field;
        }
    }
}
