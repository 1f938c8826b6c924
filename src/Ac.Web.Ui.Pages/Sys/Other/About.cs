/*
 * Builds the about page grid as a list of caption and value rows. It reads the config rows with Id
 * up to 50 and parses the fifth row as the server time. The running assembly's file write time
 * serves as the control date, replaced by the server time when the two differ by two seconds or
 * less. The assembly version is then inserted at position four, and the control date and product
 * version are appended at the end.
 */
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Web;
using Models;
using static System.Math;
using System.IO;
namespace Ac.Web.Ui.Pages.Sys.Other
{
    public class About : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            //取程序版本号
            Assembly ass = Assembly.GetExecutingAssembly();

            //获取产品版本号
            System.Attribute attribute = ass?.GetCustomAttribute(typeof(System.Reflection.AssemblyInformationalVersionAttribute));
            // The product version stays empty when the assembly has no informational version
            // attribute.
            string productVersion = attribute == null ? "" : ((System.Reflection.AssemblyInformationalVersionAttribute)attribute).InformationalVersion;

            List<AboutConfigRow<string, string>> list = DbManger.Queryable<Ac_Sys_Config_Db>().Where(p => p.Id <= 50).Select(p => new AboutConfigRow<string , string>(p.Explain, (string)p.ConfigValue)).ToList();
            //取服务端日期
            DateTime serverTime = DateTime.Parse(list[4].ConfigValue);

            //设置修改日期
            DateTime lastTime = File.GetLastWriteTime(ass.Location);

            //处理服务端时间
            if (Abs((serverTime - lastTime).TotalSeconds) <= 2)
            {
                lastTime = serverTime;
            }

            // Inserting at index 4 happens after the server time has been read from list[4], so
            // that read is unaffected; the former fifth row moves to index 5.
            list.Insert(4, new AboutConfigRow<string, string>("总账程序版本（运行时）", "V" + ass.GetName().Version.ToString()));
            list.Add(new AboutConfigRow<string, string>("总账控件日期（运行时）", lastTime.ToString("yyyy-MM-dd HH:mm:ss")));
            list.Add(new AboutConfigRow<string, string>("总账产品版本（运行时）", productVersion));
            
            Context["GridDataSource"] = list;
        }
    }
}
