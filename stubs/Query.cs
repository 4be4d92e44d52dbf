// Stand-in for the outside object-relational mapper's queries, relations, links and loader,
// written from their callers in src/. They read the in-memory DataSet of a provider. It is not the
// mapper itself: see README.md.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Nolics.ORMapper.Q;

namespace Nolics.ORMapper.Base
{
    /// <summary>
    /// A list of the objects whose rows meet the conditions, in OrderBy's order. The conditions
    /// join in the order they are added, as in SQL: AND binds tighter than OR, with no grouping.
    /// </summary>
    public class Query<T> : List<T> where T : IOdbView, new()
    {
        private readonly List<List<Predicate<DataRow>>> groups = new List<List<Predicate<DataRow>>> { new List<Predicate<DataRow>>() };

        /// <summary>The provider to read; none set means the one set up last.</summary>
        public OdbDataProvider Provider { get; set; }

        /// <summary>A sort expression such as "DateCreated DESC".</summary>
        public string OrderBy { get; set; }

        public void AndCondition(string field, QueryCondition condition, object value)
        {
            this.groups[this.groups.Count - 1].Add(row => Matches(row[field], condition, value));
        }

        public void OrCondition(string field, QueryCondition condition, object value)
        {
            this.groups.Add(new List<Predicate<DataRow>>());
            this.AndCondition(field, condition, value);
        }

        public virtual void LoadAll()
        {
            this.Load(int.MaxValue, 0);
        }

        /// <summary>Loads max objects from index start.</summary>
        public void Load(int max, int start)
        {
            OdbDataProvider provider = this.Provider ?? OdbDataProvider.Default;
            GroupLoader loader = new GroupLoader();
            IEnumerable<DataRow> rows = provider.Table(typeof(T)).Select(null, this.OrderBy)
                .Where(row => this.groups.Any(group => group.All(condition => condition(row))));
            this.Clear();
            foreach (DataRow row in rows.Skip(start).Take(max))
                this.Add((T)OdbClass.Load(typeof(T), row, provider, ObDataCache.Current, loader));
        }

        private static bool Matches(object stored, QueryCondition condition, object value)
        {
            if (condition == QueryCondition.IsNull)
                return stored == DBNull.Value;
            bool equal = stored != DBNull.Value && value != null && stored.Equals(Convert.ChangeType(value, stored.GetType()));
            return condition == QueryCondition.Equal ? equal : !equal;
        }
    }

    /// <summary>A stored query: each of its parameters is the condition that it declares.</summary>
    public class QueryProcedure<T> : Query<T> where T : IOdbView, new()
    {
        protected virtual void nn_SaveQueryData(OdbQuerySerialization serInfo)
        {
        }

        public override void LoadAll()
        {
            OdbQuerySerialization parameters = new OdbQuerySerialization();
            this.nn_SaveQueryData(parameters);
            foreach (KeyValuePair<string, object> parameter in parameters.Values)
            {
                QueryConditionAttribute declared = this.GetType().GetProperty(parameter.Key).GetCustomAttribute<QueryConditionAttribute>();
                this.AndCondition(declared.ConditionField ?? parameter.Key, declared.Condition, parameter.Value);
            }
            base.LoadAll();
        }
    }

    /// <summary>The objects of T whose link, the LinkTo property named at construction, points at the parent.</summary>
    public class Relation<T> : List<T> where T : IOdbView, new()
    {
        private readonly IOdbClass parent;
        private readonly string linkProperty;

        public Relation(IOdbClass parent, string linkProperty, bool fLoaded)
        {
            this.parent = parent;
            this.linkProperty = linkProperty;
        }

        private static LinkToAttribute Link(string property)
        {
            return typeof(T).GetProperty(property).GetCustomAttribute<LinkToAttribute>();
        }

        /// <summary>Loads the objects whose link fields equal the parent's key fk.</summary>
        public void DoAutoRefresh(ObKey fk)
        {
            this.Clear();
            if (fk.IsNull)
                return;
            Query<T> children = new Query<T>();
            children.Provider = fk.Provider;
            string[] fields = Link(this.linkProperty).LinkFields.Split(',');
            object[] keys = fk.Keys();
            for (int i = 0; i < fields.Length; i++)
                children.AndCondition(fields[i], QueryCondition.Equal, keys[i]);
            children.LoadAll();
            this.AddRange(children);
        }

        /// <summary>Leaves the relation to load on its next read, which refreshes it.</summary>
        public void LoadRelation2(GroupLoader loader, ObKey fk, string group)
        {
            this.Clear();
        }

        /// <summary>
        /// Where the link's constraint is Delete, an object that still links to the parent and is
        /// neither the parent itself nor deleted in the parent's transaction stops the delete.
        /// </summary>
        public void CheckDelete(ObKey fk, string link)
        {
            if (Link(link).Constraint != ConstraintModes.Delete)
                return;
            Transaction tran = this.parent.CurrentTransaction;
            foreach (IOdbClass child in this)
            {
                if (!child.GetPrimaryKey().Equals(this.parent.GetPrimaryKey()) && (tran == null || !tran.Deletes(child)))
                    throw new InvalidOperationException(typeof(T).Name + " " + string.Join(", ", child.GetPrimaryKey().Keys()) + " still links to the object through " + link + ".");
            }
        }
    }

    /// <summary>The object a link field points at, loaded by its key when first read.</summary>
    public struct LinkToValue<T> where T : class, IOdbView, new()
    {
        private bool resolved;
        private T value;

        public T Value
        {
            get { return this.value; }
        }

        public void Resolve(ObKey key, object owner)
        {
            if (!this.resolved)
                this.value = (T)OdbClass.Load(typeof(T), key, key.Provider, ObDataCache.Current);
            this.resolved = true;
        }

        public void ResolveNull()
        {
            this.value = null;
            this.resolved = true;
        }

        public void Unresolve()
        {
            this.value = null;
            this.resolved = false;
        }
    }
}

namespace Nolics.ORMapper.Base.Designer
{
    /// <summary>The designer's entry for a query, naming the query type that it stands for.</summary>
    public abstract class Query
    {
        public abstract Type ActualType();
    }

    /// <summary>The toolbox item of a query's designer entry; there is no designer here.</summary>
    public class QueryToolBoxItem
    {
    }
}

namespace Nolics.ORMapper.Q
{
    using Nolics.ORMapper.Base;

    public static class OdbClass
    {
        /// <summary>The stored object with obj's primary key, as a new object, or null.</summary>
        public static object LoadByPrimaryKey(IOdbClass obj, OdbDataProvider provider, ObDataCache cache)
        {
            return Load(obj.GetType(), obj.GetPrimaryKey(), provider, cache);
        }

        internal static object Load(Type type, ObKey key, OdbDataProvider provider, ObDataCache cache)
        {
            provider = provider ?? OdbDataProvider.Default;
            DataTable table = provider.Table(type);
            DataRow row = key.IsNull ? null : table.Rows.Find(key.Keys());
            return row == null ? null : Load(type, row, provider, cache, new GroupLoader());
        }

        internal static object Load(Type type, DataRow row, OdbDataProvider provider, ObDataCache cache, GroupLoader loader)
        {
            IOdbView obj = (IOdbView)Activator.CreateInstance(type);
            obj = obj.LoadDSData(new OdbSerializationLoad(row, provider, cache));
            obj.LoadedDSData(loader);
            return obj;
        }
    }
}
