/*
 * Each NotificationProvider found in the loaded assemblies registers its notice kinds the first
 * time a lookup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;

namespace TelriDor.Web.FrameWorks.Notifications
{
    /// <summary>
    /// The notice kinds of all modules: when first used, each NotificationProvider of the loaded
    /// assemblies adds its kinds. A name is known once; a second kind of the same name is refused.
    /// </summary>
    public class NotificationDefinitionManager : INotificationDefinitionManager, INotificationDefinitionContext, ISingletonDependency
    {
        /// <summary>
        /// Keyed by definition name; all reads and writes take a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<string, NotificationDefinition> definitions = new Dictionary<string, NotificationDefinition>();
        /// <summary>
        /// Set under the lock, so only the first Initialize call scans the assemblies.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Lets a provider that receives this object as its context reach the manager side.
        /// </summary>
        public INotificationDefinitionManager Manager => this;

        public void Add(NotificationDefinition notificationDefinition)
        {
            lock (definitions)
            {
                // A duplicate name throws rather than replacing the definition that is already
                // registered.
                if (definitions.ContainsKey(notificationDefinition.Name))
                    throw new InvalidOperationException("通知定义已存在：" + notificationDefinition.Name);
                definitions[notificationDefinition.Name] = notificationDefinition;
            }
        }

        public NotificationDefinition GetOrNull(string name)
        {
            // Runs the provider scan first, so a lookup also sees definitions from providers that
            // have never been used.
            Initialize();
            lock (definitions)
            {
                return definitions.TryGetValue(name, out var definition) ? definition : null;
            }
        }

        private void Initialize()
        {
            lock (definitions)
            {
                // Every later call returns here; the scan itself runs after the lock has been
                // released.
                if (initialized)
                    return;
                initialized = true;
            }
            var providerTypes = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(NotificationProvider).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in providerTypes)
                ((NotificationProvider)Activator.CreateInstance(type)).SetNotifications(this);
        }
    }
}
