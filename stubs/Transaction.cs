// Stand-in for the outside object-relational mapper's transaction and class helper, written from
// their callers in src/. Rows are written to the in-memory DataSet and accepted or rejected as a
// whole. It is not the mapper itself: see README.md.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace Nolics.ORMapper.Base
{
    /// <summary>The objects that are created, changed or deleted together in one commit.</summary>
    public class Transaction
    {
        private readonly List<IOdbClass> members = new List<IOdbClass>();

        /// <summary>Raised after a successful commit, once the members have left.</summary>
        public event EventHandler EndCommit;

        public void Create(IOdbClass obj, OdbDataProvider provider)
        {
            obj.Create(this, provider, ObDataCache.Current);
        }

        public void Join(IOdbClass obj)
        {
            if (!this.members.Contains(obj))
                this.members.Add(obj);
            obj.Join(this);
        }

        /// <summary>Joins the object, lets it delete its children, then marks it deleted.</summary>
        public void Delete(IOdbClass obj)
        {
            this.Join(obj);
            IOdbEventDelete deleteEvent = obj as IOdbEventDelete;
            if (deleteEvent != null)
                deleteEvent.DeleteObject();
            obj.Delete();
        }

        /// <summary>Takes the object out of the transaction, its changes undone.</summary>
        public void Leave(IOdbClass obj)
        {
            this.members.Remove(obj);
            obj.Leave(this, true);
        }

        /// <summary>Whether an object with the same key is deleted in this transaction.</summary>
        internal bool Deletes(IOdbClass obj)
        {
            return this.members.Any(member => member.CurrentState == OdbObjectStates.Deleted && member.GetPrimaryKey().Equals(obj.GetPrimaryKey()));
        }

        /// <summary>
        /// Verifies each member, then inserts, updates or deletes its row. On any exception every
        /// change is rolled back and the members leave with their changes undone.
        /// </summary>
        public void Commit()
        {
            List<DataSet> databases = new List<DataSet>();
            try
            {
                foreach (IOdbClass member in this.members.ToArray())
                    if (this.members.Contains(member))
                        member.BeginCommit();
                foreach (IOdbClass member in this.members)
                {
                    if (!databases.Contains(member.Provider.Database))
                        databases.Add(member.Provider.Database);
                    Write(member);
                }
            }
            catch
            {
                databases.ForEach(database => database.RejectChanges());
                this.LeaveAll(true);
                throw;
            }
            databases.ForEach(database => database.AcceptChanges());
            this.LeaveAll(false);
            if (this.EndCommit != null)
                this.EndCommit(this, EventArgs.Empty);
        }

        private void LeaveAll(bool undo)
        {
            foreach (IOdbClass member in this.members.ToArray())
                member.Leave(this, undo);
            this.members.Clear();
        }

        private static void Write(IOdbClass member)
        {
            OdbSerializationSave values = new OdbSerializationSave();
            member.SaveDSData(values);
            DataTable table = member.Provider.Table(member.GetType());
            if (member.CurrentState == OdbObjectStates.New)
            {
                DataRow added = table.NewRow();
                foreach (KeyValuePair<string, object> value in values.Current)
                    added[value.Key] = value.Value;
                table.Rows.Add(added);
                return;
            }
            // A stored row is found by its original key; one that is already gone is left alone.
            DataRow row = table.Rows.Find(Array.ConvertAll(table.PrimaryKey, column => values.Original[column.ColumnName]));
            if (row == null)
                return;
            if (member.CurrentState == OdbObjectStates.Deleted)
                row.Delete();
            else
                foreach (KeyValuePair<string, object> value in values.Current)
                    row[value.Key] = value.Value;
        }
    }

    /// <summary>Sets the state, provider, cache and transaction fields that a persistent object hands by ref.</summary>
    public static class OdbClassHelper
    {
        // A new object starts in state New, outside any transaction: there is nothing more to set.
        public static void ContructClass(IOdbClass obj)
        {
        }

        /// <summary>A key property of a stored object cannot change.</summary>
        public static void CheckCPAssign(IOdbClass obj, string property, object oldValue, object newValue)
        {
            if (obj.CurrentState == OdbObjectStates.Stored && !object.Equals(oldValue, newValue))
                throw new InvalidOperationException("The key property " + property + " of a stored object cannot change.");
        }

        // Any other property may change, also on a stored object outside a transaction: the
        // object is joined when it is saved.
        public static void CheckAssign(IOdbClass obj, string property, object oldValue, object newValue)
        {
        }

        public static void CheckLinkAssign(IOdbClass obj, string property, object link, object value)
        {
        }

        // Foreign keys are built from the link fields whenever they are asked for.
        public static void UpdateFK(IOdbClass obj, Type keyType)
        {
        }

        public static void PropertyChanged(PropertyChangedEventHandler handler, object obj, string propertyName)
        {
            if (handler != null)
                handler(obj, new PropertyChangedEventArgs(propertyName));
        }

        public static void BeginLoadClass(IOdbView obj, OdbSerializationLoad serInfo)
        {
        }

        public static IOdbView EndLoadClass(IOdbView obj, OdbSerializationLoad serInfo, ref OdbObjectStates state, ref Transaction tran, ref OdbDataProvider provider, ref ObDataCache cache)
        {
            state = OdbObjectStates.Stored;
            tran = null;
            provider = serInfo.Provider;
            cache = serInfo.Cache;
            return obj;
        }

        public static void SaveClass(IOdbView obj, OdbSerializationSave serInfo)
        {
        }

        /// <summary>Enlists a new object in the transaction.</summary>
        public static void CreateClass(IOdbClass obj, Transaction tran, OdbDataProvider provider, ObDataCache cache, ref OdbObjectStates state, ref OdbDataProvider objProvider, ref ObDataCache objCache)
        {
            state = OdbObjectStates.New;
            objProvider = provider;
            objCache = cache;
            tran.Join(obj);
        }

        public static void UndeleteClass(IOdbClass obj, ref OdbObjectStates state)
        {
            if (state == OdbObjectStates.Deleted)
                state = OdbObjectStates.Stored;
        }

        public static void AttachProvider(IOdbView obj, OdbDataProvider provider, ObDataCache cache, ref OdbObjectStates state, ref OdbDataProvider objProvider, ref ObDataCache objCache)
        {
            objProvider = provider;
            objCache = cache;
        }

        public static void DeleteClass(IOdbClass obj, ref OdbObjectStates state)
        {
            state = OdbObjectStates.Deleted;
        }

        public static void VerifyClass(IOdbClass obj)
        {
            IOdbEventVerify verifyEvent = obj as IOdbEventVerify;
            if (verifyEvent != null)
                verifyEvent.VerifyObject();
        }

        public static void JoinTransaction(IOdbClass obj, Transaction tran, ref Transaction objTran, ref OdbObjectStates state)
        {
            objTran = tran;
        }

        /// <summary>
        /// Leaving with undo turns a deleted object back to stored; leaving after a commit turns a
        /// new one into stored.
        /// </summary>
        public static void LeaveTransaction(IOdbClass obj, Transaction tran, bool undo, ref Transaction objTran, ref OdbObjectStates state)
        {
            objTran = null;
            if (undo && state == OdbObjectStates.Deleted)
                state = OdbObjectStates.Stored;
            else if (!undo && state == OdbObjectStates.New)
                state = OdbObjectStates.Stored;
        }
    }
}
