// Stand-in for the outside object-relational mapper's provider, key and serialization classes,
// written from their callers in src/. The database behind a provider is a System.Data DataSet in
// memory, with a DataTable for each persistent class. It is not the mapper itself: see README.md.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Nolics.ORMapper.Base
{
    /// <summary>A named connection to one in-memory database.</summary>
    public class OdbDataProvider
    {
        // The assemblies whose persistent classes make the schema, and the provider that a query
        // naming none uses: the one set up last.
        internal static readonly List<Assembly> Assemblies = new List<Assembly>();
        internal static OdbDataProvider Default;

        private readonly string name;
        internal readonly DataSet Database;

        internal OdbDataProvider(string name, DataSet database)
        {
            this.name = name;
            this.Database = database;
        }

        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Creates each missing table of the [NObject] classes: a column for each property with a
        /// value attribute, the primary key from the control properties in Ordinal order, and a
        /// unique constraint for each unique index.
        /// </summary>
        public void Upgrade()
        {
            lock (this.Database)
            {
                foreach (Type type in Assemblies.SelectMany(assembly => assembly.GetTypes()))
                {
                    NObjectAttribute nobject = type.GetCustomAttribute<NObjectAttribute>();
                    if (nobject == null || this.Database.Tables.Contains(nobject.TableName))
                        continue;
                    DataTable table = new DataTable(nobject.TableName);
                    SortedList<int, DataColumn> key = new SortedList<int, DataColumn>();
                    foreach (PropertyInfo property in type.GetProperties())
                    {
                        ValueAttribute value = property.GetCustomAttribute<ValueAttribute>();
                        if (value == null)
                            continue;
                        DataColumn column = table.Columns.Add(property.Name, value.ColumnType);
                        NControlPropertyAttribute control = property.GetCustomAttribute<NControlPropertyAttribute>();
                        if (control != null)
                            key.Add(control.Ordinal, column);
                        IndexAttribute index = property.GetCustomAttribute<IndexAttribute>();
                        if (index != null && index.Unique)
                            table.Constraints.Add(new UniqueConstraint(index.Name, column));
                    }
                    table.PrimaryKey = key.Values.ToArray();
                    this.Database.Tables.Add(table);
                }
            }
        }

        /// <summary>The table of a persistent class; before Upgrade has made it, this throws.</summary>
        internal DataTable Table(Type type)
        {
            string tableName = type.GetCustomAttribute<NObjectAttribute>().TableName;
            DataTable table = this.Database.Tables[tableName];
            if (table == null)
                throw new InvalidOperationException("Table " + tableName + " does not exist; the database needs to be upgraded.");
            return table;
        }
    }

    public class ObDataCache
    {
        private static readonly ObDataCache current = new ObDataCache();

        public static ObDataCache Current
        {
            get { return current; }
        }
    }

    /// <summary>The objects that one load reads together.</summary>
    public class GroupLoader
    {
    }

    /// <summary>A stored row, read by a persistent object's LoadDSData.</summary>
    public class OdbSerializationLoad
    {
        private readonly DataRow row;
        internal readonly OdbDataProvider Provider;
        internal readonly ObDataCache Cache;

        internal OdbSerializationLoad(DataRow row, OdbDataProvider provider, ObDataCache cache)
        {
            this.row = row;
            this.Provider = provider;
            this.Cache = cache;
        }

        /// <summary>The column's current or original value; null for a null column.</summary>
        public object GetValue(string name, bool original)
        {
            object value = this.row[name, original ? DataRowVersion.Original : DataRowVersion.Current];
            return value == DBNull.Value ? null : value;
        }
    }

    /// <summary>The column values that a persistent object's SaveDSData hands over.</summary>
    public class OdbSerializationSave
    {
        internal readonly Dictionary<string, object> Current = new Dictionary<string, object>();
        internal readonly Dictionary<string, object> Original = new Dictionary<string, object>();

        public void SetValue(string name, object owner, object value, object original, Type type)
        {
            this.Current[name] = value == null ? DBNull.Value : Convert.ChangeType(value, type);
            this.Original[name] = original == null ? DBNull.Value : Convert.ChangeType(original, type);
        }
    }

    /// <summary>The parameter values that a query procedure's nn_SaveQueryData hands over.</summary>
    public class OdbQuerySerialization
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void SetValue(string name, object owner, object value, object original, Type type)
        {
            this.Values[name] = value;
        }
    }

    /// <summary>
    /// A key of a persistent object. A key made with the DBNull constructor is null: it equals no
    /// key and matches no row.
    /// </summary>
    public abstract class ObKey
    {
        private readonly OdbDataProvider provider;
        internal readonly bool IsNull;

        protected ObKey(OdbDataProvider provider)
        {
            this.provider = provider;
        }

        protected ObKey(ObKey key)
        {
            this.provider = key.provider;
            this.IsNull = key.IsNull;
        }

        protected ObKey(OdbDataProvider provider, DBNull value)
        {
            this.provider = provider;
            this.IsNull = true;
        }

        internal OdbDataProvider Provider
        {
            get { return this.provider; }
        }

        protected abstract bool KeysEqual(ObKey key);

        protected abstract int KeysHash();

        public abstract object[] Keys();

        public static int AddHash(int hash1, int hash2)
        {
            return unchecked(hash1 * 31 + hash2);
        }

        public override bool Equals(object obj)
        {
            ObKey key = obj as ObKey;
            return key != null && key.GetType() == this.GetType() && !this.IsNull && !key.IsNull && this.KeysEqual(key);
        }

        public override int GetHashCode()
        {
            return this.IsNull ? 0 : this.KeysHash();
        }
    }

    /// <summary>A string value is longer than its column allows.</summary>
    public class LengthException : Exception
    {
        public LengthException(string field, int length)
            : base(string.Format("{0} is longer than {1} characters.", field, length))
        {
        }
    }
}
