// Stand-in for the DCI host framework (not to be had here): the configuration, the log, the
// application base class and the helpers that the import calls, and nothing more. The
// configuration is read from the application's config file (appSettings and connectionStrings).
namespace vs.com.dalbero.easbg.easbu.dci.ped.itf
{
    using System.Collections.Generic;
    using System.Data;
    using vs.com.dalbero.easbg.easbu.dci.ped.util;

    public interface IDCIConfiguration
    {
        IDictionary<string, string> GlobalParamMap { get; }
        IDictionary<string, DCIDBConnInfo> DBConnInfoMap { get; }
    }

    public interface IDCILog
    {
        void write(int LogLevel, string sMsg, object oValue);
    }

    /// <summary>
    /// A parameterized statement over one database: the parameters are declared once, the
    /// statement is prepared once, and each executeUpdate runs it with the parameters' current
    /// values. The object arguments are not used by the import, which passes null.
    /// </summary>
    public interface IDCIDBAccess
    {
        void clearParameters();
        void addParameter(string sName, DbType dbt, object oValue);
        IDataParameter getParameter(string sName);
        void prepareExecution(string sSQL, object oReserved);
        int executeUpdate(object oReserved1, object oReserved2);
    }
}

namespace vs.com.dalbero.gdsbg.easbu.dci.ped.itf
{
    public enum DCILogLevel
    {
        DEBUG = 1,
        ERROR = 5
    };
}

namespace vs.com.dalbero.easbg.easbu.dci.ped.util
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using vs.com.dalbero.easbg.easbu.dci.ped.itf;
    using vs.com.dalbero.gdsbg.easbu.dci.ped.itf;

    public class DCIDBConnInfo
    {
        public DCIDBConnInfo(string ConnectionString)
        {
            this.ConnectionString = ConnectionString;
        }

        public string ConnectionString { get; private set; }
    }

    public class DCIConfiguration : IDCIConfiguration
    {
        public DCIConfiguration()
        {
            GlobalParamMap = new Dictionary<string, string>();
            foreach (string sKey in ConfigurationManager.AppSettings)
                GlobalParamMap[sKey] = ConfigurationManager.AppSettings[sKey];
            DBConnInfoMap = new Dictionary<string, DCIDBConnInfo>();
            foreach (ConnectionStringSettings css in ConfigurationManager.ConnectionStrings)
                DBConnInfoMap[css.Name] = new DCIDBConnInfo(css.ConnectionString);
        }

        public IDictionary<string, string> GlobalParamMap { get; private set; }
        public IDictionary<string, DCIDBConnInfo> DBConnInfoMap { get; private set; }
    }

    public class DCILog : IDCILog
    {
        public void write(int LogLevel, string sMsg, object oValue)
        {
            Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, (DCILogLevel)LogLevel, sMsg,
                oValue == null ? "" : ": " + oValue);
        }
    }
}

namespace vs.com.dalbero.easbg.easbu.dci.ped.impl
{
    using System;
    using vs.com.dalbero.easbg.easbu.dci.ped.itf;

    public class DCIProcessLife
    {
        public DateTime LastHeartBeat { get; private set; }

        public void onHeartBeating()
        {
            LastHeartBeat = DateTime.Now;
        }
    }

    /// <summary>
    /// Base of a hosted application: the host calls init, then start on a thread of its own, and
    /// stop, which sets IsStopped.
    /// </summary>
    public class DCIApplicationBase
    {
        private readonly IDCILog m_idcil;
        private volatile bool m_IsStopped;

        public DCIApplicationBase(IDCIConfiguration idcic, IDCILog idcil)
        {
            m_idcil = idcil;
            DCIProcessLife = new DCIProcessLife();
        }

        public DCIProcessLife DCIProcessLife { get; private set; }

        public bool IsStopped
        {
            get { return m_IsStopped; }
        }

        public virtual bool init()
        {
            return true;
        }

        public virtual bool start()
        {
            return true;
        }

        public virtual void stop()
        {
            m_IsStopped = true;
        }

        public void log(int LogLevel, string sMsg)
        {
            m_idcil.write(LogLevel, sMsg, null);
        }
    }
}

namespace vs.com.dalbero.gdsbg.easbu.dci.ped.helper
{
    using Newtonsoft.Json;

    public class JsonHelper
    {
        private static readonly JsonHelper s_instance = new JsonHelper();

        public static JsonHelper getInstance()
        {
            return s_instance;
        }

        public string Serialize(object o)
        {
            return JsonConvert.SerializeObject(o);
        }
    }
}

namespace vs.com.dalbero.easbg.easbu.dci.ped.wse
{
    /// <summary>
    /// The SOAP header of a DCI call; the facade only holds one.
    /// </summary>
    public class DCISoapHeader
    {
    }
}
