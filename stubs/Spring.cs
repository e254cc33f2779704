// Stand-in for Spring.NET (not to be had here): the application's one context, whose objects are
// defined by id and type in the <objects> section of the application's config file, for example
//   <object id="IDCIDBAccess" type="Namespace.Type, Assembly" singleton="false" />
// A singleton (the default) is built on the first GetObject and returned after; any other object is
// built anew on each call. The arguments of GetObject are handed to the type's constructor.
namespace Spring.Context
{
    public interface IApplicationContext
    {
        object GetObject(string name);
        object GetObject(string name, object[] arguments);
    }
}

namespace Spring.Context.Support
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Xml;

    public static class ContextRegistry
    {
        private static readonly object s_lock = new object();
        private static IApplicationContext s_ctx;

        public static IApplicationContext GetContext()
        {
            lock (s_lock)
            {
                if (s_ctx == null)
                    s_ctx = new ConfigApplicationContext((XmlNode)ConfigurationManager.GetSection("objects"));
                return s_ctx;
            }
        }
    }

    /// <summary>
    /// Hands the &lt;objects&gt; section of the config file to the context as it is.
    /// </summary>
    public class ObjectsSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            return section;
        }
    }

    internal class ConfigApplicationContext : IApplicationContext
    {
        private readonly Dictionary<string, XmlElement> m_mapDefinition = new Dictionary<string, XmlElement>();
        private readonly Dictionary<string, object> m_mapSingleton = new Dictionary<string, object>();

        public ConfigApplicationContext(XmlNode xnObjects)
        {
            foreach (XmlElement xe in xnObjects.SelectNodes("object"))
                m_mapDefinition[xe.GetAttribute("id")] = xe;
        }

        public object GetObject(string name)
        {
            return GetObject(name, null);
        }

        public object GetObject(string name, object[] arguments)
        {
            XmlElement xe;
            if (!m_mapDefinition.TryGetValue(name, out xe))
                throw new ArgumentException("No object is defined under this name: " + name);
            var type = Type.GetType(xe.GetAttribute("type"), true);
            if (xe.GetAttribute("singleton") == "false")
                return Activator.CreateInstance(type, arguments);

            lock (m_mapSingleton)
            {
                object o;
                if (!m_mapSingleton.TryGetValue(name, out o))
                {
                    o = Activator.CreateInstance(type, arguments);
                    m_mapSingleton[name] = o;
                }
                return o;
            }
        }
    }
}
