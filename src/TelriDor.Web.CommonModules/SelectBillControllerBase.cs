/*
 * Lets a derived select-bill controller supply keyed page context values, which are then handed to
 * the page during initialization. InitializeContextList keeps the entries in a dictionary keyed by
 * name. SelectBillBaseController.Initialize runs the base initialization first. It then fills
 * default start and end dates on pageParams. Finally it passes a fresh list to the abstract
 * InitializeContext and forwards every collected entry to AddClientContext along with its
 * IsClientContext flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;


using AutoMapper;

using Galbenia.Web;
using Galbenia.Web.Script;

using Newtonsoft.Json;

using TelriDor;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;

using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.CommonModules {
	public class InitializeContextList
	{
		private IDictionary<string, InitializeContextItem> list = new Dictionary<string, InitializeContextItem>();

		public InitializeContextList()
		{
			list = new Dictionary<string, InitializeContextItem>();
		}

		/// <summary>
		/// 添加客户端上下文数据
		/// </summary>
		/// <param name="key">键值</param>
		/// <param name="value">传入数据，如果传出是否是客户端上下文</param>
		/// <param name="isClientContext">是否是客户端上下文</param>
		public void AddContext(string key, object value, bool isClientContext = false)
		{
			// Duplicate keys throw instead of overwriting, so an InitializeContext override that
			// adds the same key twice makes Initialize fail.
			if (list.ContainsKey(key))
			{
				throw new EnCodeException("KeyExists", "键值重复");
			}
			list.Add(key, new InitializeContextItem { Key = key, Value = value, IsClientContext = isClientContext });
		}

		//获取
		public InitializeContextItem GetContext(string key)
		{
			// A missing key yields null rather than an exception, so callers must null-check.
			if (!list.ContainsKey(key))
			{
				return null;
			}

			return list[key];
		}

		public IDictionary<string, InitializeContextItem> GetAllContext() 
		{
			// Returns the live dictionary itself, so changes made through it alter this list.
			return list;
		}
	}

	/// <summary>
	/// 初始化信息
	/// </summary>
	[Serializable]
	public class InitializeContextItem
	{
		//初始化信息键值
		public string Key { get; set; }
		//是否是客户端上下文
		public bool IsClientContext { get; set; }
		//初始化信息
		public object Value { get; set; }
	}
	[NeedLogin]
    public abstract class SelectBillBaseController<T> : ParamsPagerController<T> where T : SelectBillPageBaseParams
	{
		/// <summary>
		/// 初始化生成页面的上下文数据
		///存储在IDictionary数据中，key为上下文的key，value为上下文的数据，IsClientContext表示是否客户端，
		///如果为true则会添加到客户端window.clientContext中，否则添加到服务端的上下文中
		/// </summary>
		/// <param name="item"></param>
		protected abstract void InitializeContext(InitializeContextList item);
		protected Selectors.ISelectBillConfiguration selectBillConfiguration { get; set; }

		public override void Initialize() {
			base.Initialize();
			// Dates are set before context binding, so InitializeContext overrides already see
			// StartDate and EndDate filled in.
			InitializeDefaultData();
			BindContextValue();
		}

        void BindContextValue()
        {
            var initializeContextObj = new InitializeContextList();
            this.InitializeContext(initializeContextObj);

            foreach (var tmpItem in initializeContextObj.GetAllContext())
            {
				var tmpValue = tmpItem.Value;
                // The item's IsClientContext flag decides whether AddClientContext treats the
                // value as client-side or server-side context.
                base.AddClientContext(tmpItem.Key, tmpValue.Value, tmpValue.IsClientContext);
            }
        }

        void InitializeDefaultData() {
			this.pageParams.StartDate = GetStartDate();
			// EndDate defaults to the current moment formatted by FormatCN, while StartDate comes
			// from the month processing setting.
			this.pageParams.EndDate = DateTime.Now.FormatCN();
        }

        string GetStartDate() {
            return StypeMonthProcSetting.MonthProcDate;
        }


    }
}
