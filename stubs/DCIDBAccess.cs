// Stand-in for the DCI host's database access (IDCIDBAccess), over PostgreSQL with Npgsql. The
// statement text is kept as it is given: Npgsql binds its :name placeholders to the parameters of
// the same names. Each value is converted to its parameter's DbType before it is sent.
namespace vs.com.dalbero.easbg.easbu.dci.ped.db
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using Npgsql;
    using vs.com.dalbero.easbg.easbu.dci.ped.itf;
    using vs.com.dalbero.easbg.easbu.dci.ped.util;

    public class DCIDBAccess : IDCIDBAccess
    {
        private readonly string m_sConnectionString;
        private readonly List<NpgsqlParameter> m_lstParameter = new List<NpgsqlParameter>();
        private string m_sSQL;

        public DCIDBAccess(DCIDBConnInfo DBConnInfo)
        {
            m_sConnectionString = DBConnInfo.ConnectionString;
        }

        public void clearParameters()
        {
            m_lstParameter.Clear();
        }

        public void addParameter(string sName, DbType dbt, object oValue)
        {
            m_lstParameter.Add(new NpgsqlParameter(sName, dbt) { Value = oValue });
        }

        public IDataParameter getParameter(string sName)
        {
            return m_lstParameter.Find(p => p.ParameterName == sName);
        }

        public void prepareExecution(string sSQL, object oReserved)
        {
            m_sSQL = sSQL;
        }

        public int executeUpdate(object oReserved1, object oReserved2)
        {
            using (var conn = new NpgsqlConnection(m_sConnectionString))
            using (var cmd = new NpgsqlCommand(m_sSQL, conn))
            {
                foreach (var p in m_lstParameter)
                    cmd.Parameters.Add(new NpgsqlParameter(p.ParameterName, p.DbType) { Value = toDBValue(p.DbType, p.Value) });
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        private static object toDBValue(DbType dbt, object oValue)
        {
            if (oValue == null || oValue is DBNull)
                return DBNull.Value;
            switch (dbt)
            {
                case DbType.DateTime:
                    return Convert.ToDateTime(oValue, CultureInfo.CurrentCulture);
                case DbType.String:
                    return Convert.ToString(oValue, CultureInfo.CurrentCulture);
            }
            return oValue;
        }
    }
}
