/*
 * Turns an object into a list of key/value settings, one ConfigOption per property returned by
 * GetProperties. For each entity type, ConfigOptionsCreator builds an expression tree once and
 * compiles it into a delegate that reads every property. It caches that delegate in a static
 * ConcurrentDictionary keyed by type, so later calls for the same type skip the reflection. Each
 * option's source type comes from the property's FromAttribute, or Unknown if the property has
 * none.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations
{
    public class ConfigOption
    {
        public FromType Type { get; }
        public string ConfigKey { get; }
        public object ConfigValue { get; }

        public ConfigOption(string configKey, object configValue, FromType fromType = FromType.Unknown)
        {
            Type = fromType;
            ConfigKey = configKey;
            ConfigValue = configValue;
        }
    }

    public class ConfigOptionsCreator
    {
        /// <summary>
        /// Holds one compiled Func&lt;TConfigEntity, List&lt;ConfigOption&gt;&gt; per entity type.
        /// GetOrAdd may run the factory more than once under contention, but it keeps only one
        /// result.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Delegate> Creators = new ConcurrentDictionary<Type, Delegate>();
        public static readonly ConfigOptionsCreator Instance = new ConfigOptionsCreator();
        static ConfigOptionsCreator()
        {

        }
        private static Type ConfigOptionType { get; } = typeof(ConfigOption);
        /// <summary>
        /// The lookup matches the full three-parameter signature. The optional FromType parameter
        /// is still part of that signature.
        /// </summary>
        private static ConstructorInfo ConfigOptionConstrucotr { get; }
                = ConfigOptionType.GetConstructor(new Type[] { typeof(string), typeof(object), typeof(FromType) });

        private static Type ConfigOptionListType { get; }
                = typeof(List<>).MakeGenericType(typeof(ConfigOption));

        private static ConstructorInfo ConfigOptionListConstructor { get; }
                = ConfigOptionListType.GetConstructor(Type.EmptyTypes);

        private static MethodInfo AddMethod { get; }
                = ConfigOptionListType.GetMethod("Add");

        private ConfigOptionsCreator()
        {

        }

        public List<ConfigOption> CreateConfigOptions<TConfigEntity>(TConfigEntity configEnitty)
        {
            // A null entity yields an empty list and never touches the cache.
            if (configEnitty == null)
            {
                return new List<ConfigOption>();
            }

            var creator = (Func<TConfigEntity, List<ConfigOption>>)Creators
                .GetOrAdd(typeof(TConfigEntity), typeOfEntity =>
                {
                    return GenerateOptionsCreator<TConfigEntity>();
                });

            return creator != null ? creator(configEnitty) : new List<ConfigOption>();
        }

        private static Func<TConfigEntity, List<ConfigOption>> GenerateOptionsCreator<TConfigEntity>()
        {
            Type configEnittyType = typeof(TConfigEntity);
            var param = Expression.Parameter(configEnittyType);

            var elementInits = new List<ElementInit>();
            foreach (var item in configEnittyType.GetProperties())
            {
                var queryableType = FromType.Unknown;
                // Inherited attributes are not searched. If several FromAttributes are present,
                // only the first one counts.
                var queryableAttrbute = item.GetCustomAttributes(false).OfType<FromAttribute>().FirstOrDefault();
                if (queryableAttrbute != null)
                {
                    queryableType = queryableAttrbute.Type;
                }

                var newOptionExpression = Expression.New(
                   ConfigOptionConstrucotr,
                   Expression.Constant(item.Name.ToLower()),
                   Expression.Convert(Expression.MakeMemberAccess(param, item), typeof(object)),
                   Expression.Constant(queryableType)
               );
                var elementInit = Expression.ElementInit(AddMethod, newOptionExpression);
                elementInits.Add(elementInit);
            }

            // For an entity with properties Name and Id, the delegate returns [("name", e.Name),
            // ("id", (object)e.Id)].
            var init = Expression.ListInit(Expression.New(ConfigOptionListConstructor), elementInits);
            return Expression.Lambda<Func<TConfigEntity, List<ConfigOption>>>(init, param).Compile();
        }
    }
}
