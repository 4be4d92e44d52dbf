using System;
using System.ComponentModel;

namespace Telerik.Forums
{
    /// <summary>
    /// Raises Executing before a create, update or delete is committed, and Executed after.
    /// </summary>
    public interface IEventExecute
    {
        event EventHandler<ExecutingEventArgs> Executing;

        event EventHandler<ExecutedEventArgs> Executed;
    }

    /// <summary>
    /// An action about to be committed; a handler that sets Cancel keeps the item out of the commit.
    /// </summary>
    public class ExecutingEventArgs : CancelEventArgs
    {
        public ExecutingEventArgs(string action, object item)
        {
            this.Action = action;
            this.Item = item;
        }

        public string Action { get; private set; }

        public object Item { get; private set; }
    }

    /// <summary>
    /// An action that has been committed.
    /// </summary>
    public class ExecutedEventArgs : EventArgs
    {
        public ExecutedEventArgs(string action, Guid id, Type itemType, object item)
        {
            this.Action = action;
            this.ID = id;
            this.ItemType = itemType;
            this.Item = item;
        }

        public string Action { get; private set; }

        public Guid ID { get; private set; }

        public Type ItemType { get; private set; }

        public object Item { get; private set; }
    }
}
