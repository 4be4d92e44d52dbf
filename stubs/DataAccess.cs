// Stand-in for the outside data-access glue around the object-relational mapper, written from its
// callers in src/. Each connection string name stands for one in-memory database. It is not the
// glue library itself: see README.md.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Reflection;
using Nolics.ORMapper.Base;

namespace Telerik
{
    public static class ApplicationHelper
    {
        /// <summary>The application that a provider's configuration names.</summary>
        public static string GetApplication(NameValueCollection config)
        {
            return config["applicationName"];
        }
    }
}

namespace Telerik.DataAccess
{
    public static class DataConnection
    {
        /// <summary>Registers an assembly whose persistent classes make the schema; replace drops the others.</summary>
        public static void Initialize(bool replace, Assembly assembly)
        {
            lock (OdbDataProvider.Assemblies)
            {
                if (replace)
                    OdbDataProvider.Assemblies.Clear();
                if (!OdbDataProvider.Assemblies.Contains(assembly))
                    OdbDataProvider.Assemblies.Add(assembly);
            }
        }
    }

    public static class NolicsHelper
    {
        private static readonly Dictionary<string, DataSet> databases = new Dictionary<string, DataSet>();

        /// <summary>
        /// A provider named name over the database of the connection string name; it becomes the
        /// provider of the queries that name none.
        /// </summary>
        public static OdbDataProvider SetConnection(string connectionStringName, string name)
        {
            DataSet database;
            lock (databases)
            {
                if (!databases.TryGetValue(connectionStringName, out database))
                    databases.Add(connectionStringName, database = new DataSet(connectionStringName));
                return OdbDataProvider.Default = new OdbDataProvider(name, database);
            }
        }
    }
}

namespace Telerik.DataAccess.CustomTypes
{
    /// <summary>A date and time stored as UTC.</summary>
    public class UtcDateTimeValueAttribute : ValueAttribute
    {
        public override Type ColumnType
        {
            get { return typeof(DateTime); }
        }

        public static DateTime ValueFromDS(object value)
        {
            return value == null ? DateTime.MinValue : DateTime.SpecifyKind((DateTime)value, DateTimeKind.Utc);
        }

        public static object ValueToDS(DateTime value)
        {
            return value.ToUniversalTime();
        }
    }
}
