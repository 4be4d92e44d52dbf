/*
 * Maps a forum post to the sf_frm_Post table and carries it through load, edit, verify, commit,
 * undo and delete inside a transaction. Each stored column is held twice: a current _fld__ value
 * that setters change, and an _org__ value that takes the current value on create and commit and
 * is copied back on undo. Parent, Thread and ForumID are links resolved lazily from their key
 * columns. Changing a key column unresolves its link and refreshes the foreign key through
 * OdbClassHelper. ChildPosts and DirectChildPosts are reverse relations found by this post's ID
 * through the Thread and Parent links. VerifyObject raises the forum provider's executing event
 * and, if it is not cancelled, raises its executed event once the transaction's EndCommit fires.
 */
namespace Telerik.Forums.Data
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    
    using Telerik.DataAccess;
    using Telerik.DataAccess.CustomTypes;
    
    using Nolics.ORMapper.Base;

    using Telerik.Forums;
    /// <summary>
    /// Defines the Post class located in FORUMS.
    /// </summary>
    [NObjectAttribute(TableName="sf_frm_Post")]
    [DataSourceAttribute()]
    public class Post : IPost, IOdbEventDelete, IOdbEventVerify, IOdbClass, IOdbView, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Object state captured in VerifyObject and read again in transaction_EndCommit, so the
        /// executed event reports the same operation as the executing event, even if the live state
        /// has changed by the time the commit ends.
        /// </summary>
        private OdbObjectStates executeState;
        /// <summary>
        /// Provider, cache, transaction and state are assigned only through ref arguments passed to
        /// OdbClassHelper (create, attach, load, join, leave) and are exposed read-only through the
        /// explicit IOdbView and IOdbClass members.
        /// </summary>
        private OdbDataProvider nn_provider;
        private ObDataCache nn_cache;
        private Transaction nn_transaction;
        private OdbObjectStates nn_state;
        /// <summary>
        /// Each _fld__/_org__ pair holds the current value and the value as of the last load,
        /// create or commit. nn_SaveDSData writes both, nn_undo copies _org__ into _fld__, and
        /// nn_committed copies _fld__ into _org__.
        /// </summary>
        private System.Guid _fld__ID;
        private System.Guid _org__ID;
        private string _fld__Title;
        private string _org__Title;
        private string _fld__Content;
        private string _org__Content;
        private System.DateTime _fld__DateCreated;
        private System.DateTime _org__DateCreated;
        private string _fld__AuthorIP;
        private string _org__AuthorIP;
        private string _fld__Owner;
        private string _org__Owner;
        private PostStatus _fld__Status;
        private PostStatus _org__Status;
        private System.Guid _fld__ParentID;
        private System.Guid _org__ParentID;
        /// <summary>
        /// Cached resolved Parent link, cleared by Unresolve whenever ParentID changes, is loaded
        /// or is undone.
        /// </summary>
        private LinkToValue<Post> _fld__Parent;
        private System.Guid _fld__ThreadID;
        private System.Guid _org__ThreadID;
        private LinkToValue<Post> _fld__Thread;
        private string _fld__Application;
        private string _org__Application;
        private System.Guid _fld__ParentForumID;
        private System.Guid _org__ParentForumID;
        /// <summary>
        /// Link to the owning forum, resolved from the composite key (Application, ParentForumID),
        /// so a change to either column unresolves it.
        /// </summary>
        private LinkToValue<Forum> _fld__ForumID;
        private Post.Relation__ChildPosts _fld__ChildPosts;
        private Post.Relation__DirectChildPosts _fld__DirectChildPosts;

        #endregion

        #region Property Override

        /// <summary>
        /// Explicit interface members cast to the concrete Post or Forum type, so assigning a
        /// different IPost or IForum implementation throws InvalidCastException, while null passes
        /// through the cast and clears the link.
        /// </summary>
        IPost IPost.Parent
        {
            get { return Parent; }
            set { Parent = (Post)value; }
        }

        IPost IPost.Thread
        {
            get { return Thread; }
            set { Thread = (Post)value; }
        }

        IForum IPost.ForumID
        {
            get { return ForumID; }
            set { ForumID = (Forum)value; }
        }

        /// <summary>
        /// Asks the forum provider registered under this post's data provider name for the posts
        /// under this ID and adds one to the count it returns. For example, three returned posts
        /// give 4. Each read queries the provider again; nothing is cached.
        /// </summary>
        public int ChildPostsCount
        {
            get
            {
                var forumProvider = ForumManager.Providers[((IOdbView)this).Provider.Name];
                return forumProvider.GetPosts(this.ID, false, false).Count + 1;
            }
        }

        #endregion

        #region Property Forum Provider

        /// <summary>
        /// Holds the first provider found by DefaultForumProvider, so later reads skip the
        /// ForumManager lookup.
        /// </summary>
        private DefaultProvider defaultProvider;

        /// <summary>
        /// Looks up the forum provider by the name of this post's data provider on first use and
        /// casts it to DefaultProvider. The cast throws InvalidCastException if a different
        /// provider type is registered under that name. After the first read, the cached instance
        /// is returned even if the data provider changes.
        /// </summary>
        internal DefaultProvider DefaultForumProvider
        {
            get
            {
                if (defaultProvider == null)
                {
                    defaultProvider = (DefaultProvider)ForumManager.Providers[((IOdbView)this).Provider.Name];
                }
                return defaultProvider;
            }
        }

        /// <summary>
        /// Deletes every direct child of this post (the posts whose Parent is this post) through
        /// the forum provider's DeletePost. This post itself is not deleted here. DirectChildPosts
        /// refreshes against this post's key when it is read, so the loop sees the children as of
        /// that read.
        /// </summary>
        public void DeleteObject()
        {
            var children = this.DirectChildPosts;
            var forumProvider = ForumManager.Providers[((IOdbView)this).Provider.Name];
            foreach (IPost child in children)
            {
                forumProvider.DeletePost(child);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs during verification. It maps the current object state to an operation name, Deleted
        /// to DeletePost, New to CreatePost and any other state to UpdatePost, and raises the
        /// provider's executing event with it. A handler that sets Cancel makes the object leave
        /// its transaction. Otherwise transaction_EndCommit is hooked so the executed event fires
        /// only after the commit finishes.
        /// </summary>
        public void VerifyObject()
        {
            IOdbClass odbClass = this;
            ExecutingEventArgs e = null;
            // The state is stored in a field rather than a local because transaction_EndCommit
            // runs later and must name the same operation.
            this.executeState = odbClass.CurrentState;

            switch(this.executeState)
            {
                case OdbObjectStates.Deleted:
                    e = new ExecutingEventArgs("DeletePost", this);
                    break;
                case OdbObjectStates.New:
                    e = new ExecutingEventArgs("CreatePost", this);
                    break;
                default:
                    e = new ExecutingEventArgs("UpdatePost", this);
                    break;
            }
            // The transaction is read before OnExecuting runs, so the EndCommit subscription goes
            // to the transaction the object was in when verification began.
            Transaction transaction = odbClass.CurrentTransaction;
            this.DefaultForumProvider.OnExecuting(e);

            if (!e.Cancel)
            {
                transaction.EndCommit += new EventHandler(transaction_EndCommit);
            }
            else
            {
                odbClass.CurrentTransaction.Leave(odbClass);
            }
        }

        /// <summary>
        /// Raised by the transaction's EndCommit. It rebuilds the operation name from the stored
        /// executeState, using the same mapping as VerifyObject, and passes the post's ID, the
        /// IPost type and the post itself to the provider's executed event.
        /// </summary>
        private void transaction_EndCommit(object sender, EventArgs e)
        {
            ExecutedEventArgs eArgs = null;

            switch (this.executeState)
            {
                case OdbObjectStates.Deleted:
                    eArgs = new ExecutedEventArgs("DeletePost", this.ID, typeof(IPost), this);
                    break;
                case OdbObjectStates.New:
                    eArgs = new ExecutedEventArgs("CreatePost", this.ID, typeof(IPost), this);
                    break;
                default:
                    eArgs = new ExecutedEventArgs("UpdatePost", this.ID, typeof(IPost), this);
                    break;
            }
            this.DefaultForumProvider.OnExecuted(eArgs);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Every new Post is handed to OdbClassHelper.ContructClass before use, so the link and
        /// relation fields used by the property getters are expected to be set up there rather than
        /// here.
        /// </summary>
        public Post()
        {
            OdbClassHelper.ContructClass(this);
        }
        #endregion

        #region IOdbView Implementation
        OdbDataProvider IOdbView.Provider
        {
            get { return this.nn_provider; }
        }

        ObDataCache IOdbView.Cache
        {
            get { return this.nn_cache; }
        }
        #endregion


        #region IOdbClass Implementation
        OdbObjectStates IOdbClass.CurrentState
        {
            get { return this.nn_state; }
        }

        Transaction IOdbClass.CurrentTransaction
        {
            get { return this.nn_transaction; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Primary key. Setting it goes through CheckCPAssign instead of CheckAssign, which the
        /// other columns use. Create fills in a new Guid when the value is still Guid.Empty.
        /// </summary>
        [GuidValueAttribute(AutoGenGUID=true)]
        [NControlPropertyAttribute(NControlPropertyTypes.PrimaryKey)]
        public virtual System.Guid ID
        {
            get { return this._fld__ID; }
            set
            {
                OdbClassHelper.CheckCPAssign(this, "ID", this._fld__ID, value);
                this._fld__ID = value;
                this.FirePropertyChanged("ID");
            }
        }

        /// <summary>
        /// The 128-character limit declared here is checked again at commit by nn_verifyData.
        /// </summary>
        [StringValueAttribute(Length=128)]
        public virtual string Title
        {
            get { return this._fld__Title; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Title", this._fld__Title, value);
                this._fld__Title = value;
                this.FirePropertyChanged("Title");
            }
        }

        [StringValueAttribute()]
        public virtual string Content
        {
            get { return this._fld__Content; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Content", this._fld__Content, value);
                this._fld__Content = value;
                this.FirePropertyChanged("Content");
            }
        }

        [UtcDateTimeValueAttribute()]
        public virtual System.DateTime DateCreated
        {
            get { return this._fld__DateCreated; }
            set
            {
                OdbClassHelper.CheckAssign(this, "DateCreated", this._fld__DateCreated, value);
                this._fld__DateCreated = value;
                this.FirePropertyChanged("DateCreated");
            }
        }

        [StringValueAttribute()]
        public virtual string AuthorIP
        {
            get { return this._fld__AuthorIP; }
            set
            {
                OdbClassHelper.CheckAssign(this, "AuthorIP", this._fld__AuthorIP, value);
                this._fld__AuthorIP = value;
                this.FirePropertyChanged("AuthorIP");
            }
        }

        [StringValueAttribute(Length=50)]
        public virtual string Owner
        {
            get { return this._fld__Owner; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Owner", this._fld__Owner, value);
                this._fld__Owner = value;
                this.FirePropertyChanged("Owner");
            }
        }

        [EnumValueAttribute()]
        public virtual PostStatus Status
        {
            get { return this._fld__Status; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Status", this._fld__Status, value);
                this._fld__Status = value;
                this.FirePropertyChanged("Status");
            }
        }

        /// <summary>
        /// Setting ParentID drops the cached Parent link so the next Parent read resolves the new
        /// value, and refreshes the FK__Parent foreign key through OdbClassHelper.UpdateFK.
        /// </summary>
        [GuidValueAttribute()]
        public virtual System.Guid ParentID
        {
            get { return this._fld__ParentID; }
            set
            {
                OdbClassHelper.CheckAssign(this, "ParentID", this._fld__ParentID, value);
                this._fld__ParentID = value;
                this.FirePropertyChanged("ParentID");
                this._fld__Parent.Unresolve();
                OdbClassHelper.UpdateFK(this, typeof(Post.FK__Parent));
            }
        }

        /// <summary>
        /// Guid.Empty in ParentID means no parent, so the link resolves to null. Any other value is
        /// resolved through a Post.PrimaryKey built from this post's provider and ParentID.
        /// </summary>
        [LinkToAttribute(LinkFields="ParentID", Indexed=true, Constraint=ConstraintModes.Delete)]
        public virtual Post Parent
        {
            get
            {
                if (this._fld__ParentID == Guid.Empty)
                {
                    this._fld__Parent.ResolveNull();
                }
                else
                {
                    this._fld__Parent.Resolve(new Post.PrimaryKey(((IOdbView)this).Provider, this._fld__ParentID), this);
                }
                return this._fld__Parent.Value;
            }
            // Assignment is written through ParentID so that change notification and the
            // foreign-key update happen in one place. Null stores Guid.Empty. Otherwise the first
            // element of the target's primary key is cast to Guid, which is the ID of that Post.
            set
            {
                OdbClassHelper.CheckLinkAssign(this, "Parent", this._fld__Parent, value);
                if (value == null)
                {
                    this.ParentID = Guid.Empty;
                    return;
                }
                this.ParentID = (System.Guid)((IOdbClass)value).GetPrimaryKey().Keys()[0];
            }
        }

        /// <summary>
        /// Same pattern as ParentID: a change unresolves the Thread link and updates the FK__Thread
        /// foreign key.
        /// </summary>
        [GuidValueAttribute()]
        public virtual System.Guid ThreadID
        {
            get { return this._fld__ThreadID; }
            set
            {
                OdbClassHelper.CheckAssign(this, "ThreadID", this._fld__ThreadID, value);
                this._fld__ThreadID = value;
                this.FirePropertyChanged("ThreadID");
                this._fld__Thread.Unresolve();
                OdbClassHelper.UpdateFK(this, typeof(Post.FK__Thread));
            }
        }

        /// <summary>
        /// Resolves to null when ThreadID is Guid.Empty. Otherwise it loads the Post whose ID
        /// equals ThreadID. ChildPosts finds posts by matching this link against a post's own ID.
        /// </summary>
        [LinkToAttribute(LinkFields="ThreadID", Indexed=true, Constraint=ConstraintModes.Delete)]
        public virtual Post Thread
        {
            get
            {
                if (this._fld__ThreadID == Guid.Empty)
                {
                    this._fld__Thread.ResolveNull();
                }
                else
                {
                    this._fld__Thread.Resolve(new Post.PrimaryKey(((IOdbView)this).Provider, this._fld__ThreadID), this);
                }
                return this._fld__Thread.Value;
            }
            set
            {
                OdbClassHelper.CheckLinkAssign(this, "Thread", this._fld__Thread, value);
                if (value == null)
                {
                    this.ThreadID = Guid.Empty;
                    return;
                }
                this.ThreadID = (System.Guid)((IOdbClass)value).GetPrimaryKey().Keys()[0];
            }
        }

        /// <summary>
        /// Application is half of the composite ForumID key, so changing it unresolves the forum
        /// link and updates FK__ForumID. The 50-character limit is enforced at commit.
        /// </summary>
        [StringValueAttribute(Length=50)]
        public virtual string Application
        {
            get { return this._fld__Application; }
            set
            {
                OdbClassHelper.CheckAssign(this, "Application", this._fld__Application, value);
                this._fld__Application = value;
                this.FirePropertyChanged("Application");
                this._fld__ForumID.Unresolve();
                OdbClassHelper.UpdateFK(this, typeof(Post.FK__ForumID));
            }
        }

        /// <summary>
        /// The other half of the ForumID key. Its setter unresolves the same forum link that
        /// Application does.
        /// </summary>
        [GuidValueAttribute()]
        public virtual System.Guid ParentForumID
        {
            get { return this._fld__ParentForumID; }
            set
            {
                OdbClassHelper.CheckAssign(this, "ParentForumID", this._fld__ParentForumID, value);
                this._fld__ParentForumID = value;
                this.FirePropertyChanged("ParentForumID");
                this._fld__ForumID.Unresolve();
                OdbClassHelper.UpdateFK(this, typeof(Post.FK__ForumID));
            }
        }

        /// <summary>
        /// The forum resolves to null if Application is null or ParentForumID is Guid.Empty. For
        /// example, Application "a" with an empty ParentForumID yields null. Only when both are set
        /// is a Forum.PrimaryKey built from the pair.
        /// </summary>
        [LinkToAttribute(LinkFields="Application,ParentForumID", Indexed=true, Constraint=ConstraintModes.Delete)]
        public virtual Forum ForumID
        {
            get
            {
                if ((this._fld__Application == null) || (this._fld__ParentForumID == Guid.Empty))
                {
                    this._fld__ForumID.ResolveNull();
                }
                else
                {
                    this._fld__ForumID.Resolve(new Forum.PrimaryKey(((IOdbView)this).Provider, this._fld__Application, this._fld__ParentForumID), this);
                }
                return this._fld__ForumID.Value;
            }
            // Null clears both key columns. Otherwise the forum's primary key is split into
            // Application (element 0) and ParentForumID (element 1). Each is assigned through its
            // own setter, so UpdateFK runs twice, and between the two calls the key pairs the new
            // Application with the old ParentForumID.
            set
            {
                OdbClassHelper.CheckLinkAssign(this, "ForumID", this._fld__ForumID, value);
                if (value == null)
                {
                    this.Application = null;
                    this.ParentForumID = Guid.Empty;
                    return;
                }
                object[] subKeys = ((IOdbClass)value).GetPrimaryKey().Keys();
                this.Application = (string)subKeys[0];
                this.ParentForumID = (System.Guid)subKeys[1];
            }
        }

        /// <summary>
        /// Posts whose Thread link points at this post. The relation object is created once, and
        /// every read refreshes it against an FK__Thread key built from this post's primary key.
        /// </summary>
        [RelationToAttribute(Transient=true, ChildLinkProperty="Thread")]
        public virtual Post.Relation__ChildPosts ChildPosts
        {
            get
            {
                if (this._fld__ChildPosts == null)
                {
                    this._fld__ChildPosts = new Post.Relation__ChildPosts(this, "Thread", false);
                }
                this._fld__ChildPosts.DoAutoRefresh(new Post.FK__Thread(((IOdbClass)this).GetPrimaryKey()));
                return this._fld__ChildPosts;
            }
        }

        /// <summary>
        /// Returns the same relation object as ChildPosts but skips the refresh. nn_LoadedDSData
        /// uses it while filling the relation from a group load.
        /// </summary>
        public virtual Post.Relation__ChildPosts ChildPosts_static
        {
            get
            {
                if (this._fld__ChildPosts == null)
                {
                    this._fld__ChildPosts = new Post.Relation__ChildPosts(this, "Thread", false);
                }
                return this._fld__ChildPosts;
            }
        }

        /// <summary>
        /// Posts whose Parent link points at this post. The relation is created on first read and
        /// refreshed on every read with an FK__Parent key built from this post's ID.
        /// </summary>
        [RelationToAttribute(Transient=true, ChildLinkProperty="Parent")]
        public virtual Post.Relation__DirectChildPosts DirectChildPosts
        {
            get
            {
                if (this._fld__DirectChildPosts == null)
                {
                    this._fld__DirectChildPosts = new Post.Relation__DirectChildPosts(this, "Parent", false);
                }
                this._fld__DirectChildPosts.DoAutoRefresh(new Post.FK__Parent(((IOdbClass)this).GetPrimaryKey()));
                return this._fld__DirectChildPosts;
            }
        }

        /// <summary>
        /// Non-refreshing access to the DirectChildPosts relation, used during group loading.
        /// </summary>
        public virtual Post.Relation__DirectChildPosts DirectChildPosts_static
        {
            get
            {
                if (this._fld__DirectChildPosts == null)
                {
                    this._fld__DirectChildPosts = new Post.Relation__DirectChildPosts(this, "Parent", false);
                }
                return this._fld__DirectChildPosts;
            }
        }


        #endregion

        #region Event Handling

        PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// The add and remove accessors are marked Synchronized, so they lock on this Post instance
        /// while changing the handler list.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
			add { this.propertyChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
			remove { this.propertyChanged -= value; }
        }

		/// <summary>
		/// Every property setter calls this after storing the new value, passing the handler list
		/// and the property name to OdbClassHelper.PropertyChanged. Direct field writes in nn_undo,
		/// nn_LoadDSData and Create raise no notification.
		/// </summary>
		public virtual void FirePropertyChanged(string propertyName)
        {
            OdbClassHelper.PropertyChanged(this.propertyChanged, this, propertyName);
        }

        #endregion

        #region GetPrimaryKey
        /// <summary>
        /// A post whose ID is still Guid.Empty gets a DBNull primary key instead of a key holding
        /// the empty Guid.
        /// </summary>
        ObKey IOdbClass.GetPrimaryKey()
        {
            if (this._fld__ID == Guid.Empty)
            {
                return new Post.PrimaryKey(this.nn_provider, DBNull.Value);
            }
            else
            {
                return new Post.PrimaryKey(this.nn_provider, this._fld__ID);
            }
        }
        #endregion

        #region LoadSerializedData

        /// <summary>
        /// Loading runs in a fixed order: BeginLoadClass, then the column reads, then EndLoadClass,
        /// which receives the state, transaction, provider and cache fields by ref and returns the
        /// loaded view.
        /// </summary>
        IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
        {
            OdbClassHelper.BeginLoadClass(this, serInfo);
            this.nn_LoadDSData(serInfo);
            return OdbClassHelper.EndLoadClass(this, serInfo, ref this.nn_state, ref this.nn_transaction, ref this.nn_provider, ref this.nn_cache);
        }

        /// <summary>
        /// Each column is read twice. The call with false fills the current _fld__ value and the
        /// call with true fills the _org__ copy. After each key column loads, its link is
        /// unresolved. Both relation objects are replaced with new ones, so nothing cached from
        /// before the load survives.
        /// </summary>
        protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
        {
            this._fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
            this._org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
            this._fld__Title = (string)serInfo.GetValue("Title", false);
            this._org__Title = (string)serInfo.GetValue("Title", true);
            this._fld__Content = (string)serInfo.GetValue("Content", false);
            this._org__Content = (string)serInfo.GetValue("Content", true);
            this._fld__DateCreated = UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("DateCreated", false));
            this._org__DateCreated = UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("DateCreated", true));
            this._fld__AuthorIP = (string)serInfo.GetValue("AuthorIP", false);
            this._org__AuthorIP = (string)serInfo.GetValue("AuthorIP", true);
            this._fld__Owner = (string)serInfo.GetValue("Owner", false);
            this._org__Owner = (string)serInfo.GetValue("Owner", true);
            this._fld__Status = (PostStatus)EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", false));
            this._org__Status = (PostStatus)EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", true));
            this._fld__ParentID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ParentID", false));
            this._org__ParentID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ParentID", true));
            this._fld__Parent.Unresolve();
            this._fld__ThreadID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ThreadID", false));
            this._org__ThreadID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ThreadID", true));
            this._fld__Thread.Unresolve();
            this._fld__Application = (string)serInfo.GetValue("Application", false);
            this._org__Application = (string)serInfo.GetValue("Application", true);
            this._fld__ParentForumID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ParentForumID", false));
            this._org__ParentForumID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ParentForumID", true));
            this._fld__ForumID.Unresolve();
            this._fld__ChildPosts = new Post.Relation__ChildPosts(this, "Thread", false);
            this._fld__DirectChildPosts = new Post.Relation__DirectChildPosts(this, "Parent", false);
        }
        #endregion

        #region LoadedSerializedData

        void IOdbView.LoadedDSData(GroupLoader loader)
        {
            this.nn_LoadedDSData(loader);
        }

        /// <summary>
        /// Runs after a group load. Reading Parent, Thread and ForumID resolves each link when
        /// LoadedInGroup allows it. Both child relations are then filled from the loader through
        /// the _static accessors, so the load does not trigger an extra refresh.
        /// </summary>
        protected virtual void nn_LoadedDSData(GroupLoader loader)
        {
            if (LinkToAttribute.LoadedInGroup(loader, null))
            {
                LinkToAttribute.PreloadLink(this.Parent);
            }
            if (LinkToAttribute.LoadedInGroup(loader, null))
            {
                LinkToAttribute.PreloadLink(this.Thread);
            }
            if (LinkToAttribute.LoadedInGroup(loader, null))
            {
                LinkToAttribute.PreloadLink(this.ForumID);
            }
            this.ChildPosts_static.LoadRelation2(loader, new Post.FK__Thread(((IOdbClass)this).GetPrimaryKey()), null);
            this.DirectChildPosts_static.LoadRelation2(loader, new Post.FK__Parent(((IOdbClass)this).GetPrimaryKey()), null);
        }
        #endregion

        #region SaveSerializedData

        /// <summary>
        /// OdbClassHelper.SaveClass runs before the per-column writes.
        /// </summary>
        void IOdbView.SaveDSData(OdbSerializationSave serInfo)
        {
            OdbClassHelper.SaveClass(this, serInfo);
            this.nn_SaveDSData(serInfo);
        }

        /// <summary>
        /// Writes each column's current and original value together with its storage type. Status
        /// is written as its int value. Guid and DateTime values pass through their attribute's
        /// ValueToDS conversion.
        /// </summary>
        protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
        {
            serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(this._fld__ID), GuidValueAttribute.ValueToDS(this._org__ID), typeof(System.Guid));
            serInfo.SetValue("Title", this, this._fld__Title, this._org__Title, typeof(string));
            serInfo.SetValue("Content", this, this._fld__Content, this._org__Content, typeof(string));
            serInfo.SetValue("DateCreated", this, UtcDateTimeValueAttribute.ValueToDS(this._fld__DateCreated), UtcDateTimeValueAttribute.ValueToDS(this._org__DateCreated), typeof(System.DateTime));
            serInfo.SetValue("AuthorIP", this, this._fld__AuthorIP, this._org__AuthorIP, typeof(string));
            serInfo.SetValue("Owner", this, this._fld__Owner, this._org__Owner, typeof(string));
            serInfo.SetValue("Status", this, (int)this._fld__Status, (int)this._org__Status, typeof(int));
            serInfo.SetValue("ParentID", this, GuidValueAttribute.ValueToDS(this._fld__ParentID), GuidValueAttribute.ValueToDS(this._org__ParentID), typeof(System.Guid));
            serInfo.SetValue("ThreadID", this, GuidValueAttribute.ValueToDS(this._fld__ThreadID), GuidValueAttribute.ValueToDS(this._org__ThreadID), typeof(System.Guid));
            serInfo.SetValue("Application", this, this._fld__Application, this._org__Application, typeof(string));
            serInfo.SetValue("ParentForumID", this, GuidValueAttribute.ValueToDS(this._fld__ParentForumID), GuidValueAttribute.ValueToDS(this._org__ParentForumID), typeof(System.Guid));
        }
        #endregion

        #region Create

        /// <summary>
        /// Assigns a new Guid when the ID is still empty, writing the field directly so no ID
        /// change notification fires. nn_committed then makes the originals equal the current
        /// values before OdbClassHelper registers the object as created with the given transaction,
        /// provider and cache.
        /// </summary>
        public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
        {
            if (this._fld__ID == Guid.Empty)
            {
                this._fld__ID = Guid.NewGuid();
            }
            this.nn_committed();
            OdbClassHelper.CreateClass(this, tran, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
        }

        void IOdbClass.Undelete()
        {
            OdbClassHelper.UndeleteClass(this, ref this.nn_state);
        }

        void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
        {
            OdbClassHelper.AttachProvider(this, provider, cache, ref this.nn_state, ref this.nn_provider, ref this.nn_cache);
        }
        #endregion

        #region Delete

        /// <summary>
        /// Child relations are checked before OdbClassHelper.DeleteClass changes the object state,
        /// so the delete constraint checks run while the post is still in its prior state.
        /// </summary>
        public virtual void Delete()
        {
            this.nn_DeleteObject();
            OdbClassHelper.DeleteClass(this, ref this.nn_state);
        }

        /// <summary>
        /// Checks both reverse relations, the posts threaded under this one and the posts directly
        /// parented by it, against this post's key, naming the child link property for each check.
        /// </summary>
        protected virtual void nn_DeleteObject()
        {
            this.ChildPosts.CheckDelete(new Post.FK__Thread(((IOdbClass)this).GetPrimaryKey()), "Thread");
            this.DirectChildPosts.CheckDelete(new Post.FK__Parent(((IOdbClass)this).GetPrimaryKey()), "Parent");
        }
        #endregion

        #region BeginCommit

        /// <summary>
        /// At the start of a commit, OdbClassHelper.VerifyClass runs first, then the column length
        /// checks.
        /// </summary>
        void IOdbClass.BeginCommit()
        {
            OdbClassHelper.VerifyClass(this);
            this.nn_verifyData();
        }

        /// <summary>
        /// Null values pass. A non-null value longer than its declared column width throws
        /// LengthException. For example, a 129-character Title fails against the 128 limit, and a
        /// 51-character Owner or Application fails against 50.
        /// </summary>
        protected virtual void nn_verifyData()
        {
            if (this.Title != null && this.Title.Length > 128)
            {
                throw new LengthException("Title", 128);
            }
            if (this.Owner != null && this.Owner.Length > 50)
            {
                throw new LengthException("Owner", 50);
            }
            if (this.Application != null && this.Application.Length > 50)
            {
                throw new LengthException("Application", 50);
            }
        }
        #endregion

        #region Join

        void IOdbClass.Join(Transaction tran)
        {
            OdbClassHelper.JoinTransaction(this, tran, ref this.nn_transaction, ref this.nn_state);
        }
        #endregion

        #region Leave

        /// <summary>
        /// After OdbClassHelper.LeaveTransaction updates the transaction and state fields, an undo
        /// restores every column from its _org__ copy. Otherwise the current values become the new
        /// originals.
        /// </summary>
        void IOdbClass.Leave(Transaction tran, bool undo)
        {
            OdbClassHelper.LeaveTransaction(this, tran, undo, ref this.nn_transaction, ref this.nn_state);
            if (undo)
            {
                this.nn_undo();
            }
            else
            {
                this.nn_committed();
            }
        }

        /// <summary>
        /// Writes fields directly, so no PropertyChanged fires. All three links are unresolved so
        /// they resolve again from the restored keys. The child relations are left as they are.
        /// </summary>
        protected virtual void nn_undo()
        {
            this._fld__ID = this._org__ID;
            this._fld__Title = this._org__Title;
            this._fld__Content = this._org__Content;
            this._fld__DateCreated = this._org__DateCreated;
            this._fld__AuthorIP = this._org__AuthorIP;
            this._fld__Owner = this._org__Owner;
            this._fld__Status = this._org__Status;
            this._fld__ParentID = this._org__ParentID;
            this._fld__Parent.Unresolve();
            this._fld__ThreadID = this._org__ThreadID;
            this._fld__Thread.Unresolve();
            this._fld__Application = this._org__Application;
            this._fld__ParentForumID = this._org__ParentForumID;
            this._fld__ForumID.Unresolve();
        }

        /// <summary>
        /// Link and relation caches are not touched here because the key values do not change; only
        /// the originals move up to match.
        /// </summary>
        protected virtual void nn_committed()
        {
            this._org__ID = this._fld__ID;
            this._org__Title = this._fld__Title;
            this._org__Content = this._fld__Content;
            this._org__DateCreated = this._fld__DateCreated;
            this._org__AuthorIP = this._fld__AuthorIP;
            this._org__Owner = this._fld__Owner;
            this._org__Status = this._fld__Status;
            this._org__ParentID = this._fld__ParentID;
            this._org__ThreadID = this._fld__ThreadID;
            this._org__Application = this._fld__Application;
            this._org__ParentForumID = this._fld__ParentForumID;
        }
        #endregion

        #region GetForeignKey
        /// <summary>
        /// Both overloads delegate to virtual nn_GetForeignKey methods.
        /// </summary>
        ObKey IOdbClass.GetForeignKey(int index)
        {
            return this.nn_GetForeignKey(index);
        }

        ObKey IOdbClass.GetForeignKey(Type keyType)
        {
            return this.nn_GetForeignKey(keyType);
        }

        /// <summary>
        /// Index 0 maps to FK__Parent, 1 to FK__Thread and 2 to FK__ForumID, and any other index
        /// returns null. Keys whose columns are empty are built with DBNull. FK__ForumID counts as
        /// empty if either Application is null or ParentForumID is Guid.Empty.
        /// </summary>
        protected virtual ObKey nn_GetForeignKey(int index)
        {
            switch (index)
            {
                case 0:
                    if (this._fld__ParentID == Guid.Empty)
                    {
                        return new Post.FK__Parent(((IOdbView)this).Provider, DBNull.Value);
                    }
                    else
                    {
                        return new Post.FK__Parent(((IOdbView)this).Provider, this._fld__ParentID);
                    }
                case 1:
                    if (this._fld__ThreadID == Guid.Empty)
                    {
                        return new Post.FK__Thread(((IOdbView)this).Provider, DBNull.Value);
                    }
                    else
                    {
                        return new Post.FK__Thread(((IOdbView)this).Provider, this._fld__ThreadID);
                    }
                case 2:
                    if ((this._fld__Application == null) || (this._fld__ParentForumID == Guid.Empty))
                    {
                        return new Post.FK__ForumID(((IOdbView)this).Provider, DBNull.Value);
                    }
                    else
                    {
                        return new Post.FK__ForumID(((IOdbView)this).Provider, this._fld__Application, this._fld__ParentForumID);
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the same keys as the index overload, chosen by exact key type. Any type other
        /// than the three FK classes returns null.
        /// </summary>
        protected virtual ObKey nn_GetForeignKey(Type keyType)
        {
            if (keyType == typeof(Post.FK__Parent))
            {
                if (this._fld__ParentID == Guid.Empty)
                {
                    return new Post.FK__Parent(((IOdbView)this).Provider, DBNull.Value);
                }
                else
                {
                    return new Post.FK__Parent(((IOdbView)this).Provider, this._fld__ParentID);
                }
            }
            if (keyType == typeof(Post.FK__Thread))
            {
                if (this._fld__ThreadID == Guid.Empty)
                {
                    return new Post.FK__Thread(((IOdbView)this).Provider, DBNull.Value);
                }
                else
                {
                    return new Post.FK__Thread(((IOdbView)this).Provider, this._fld__ThreadID);
                }
            }
            if (keyType == typeof(Post.FK__ForumID))
            {
                if ((this._fld__Application == null) || (this._fld__ParentForumID == Guid.Empty))
                {
                    return new Post.FK__ForumID(((IOdbView)this).Provider, DBNull.Value);
                }
                else
                {
                    return new Post.FK__ForumID(((IOdbView)this).Provider, this._fld__Application, this._fld__ParentForumID);
                }
            }
            return null;
        }
        #endregion

        #region Key classes

        /// <summary>
        /// Single-Guid key of a Post. Equality and hashing use only the ID. The DBNull constructor
        /// leaves the ID at Guid.Empty, so Keys on such a key returns the empty Guid.
        /// </summary>
        public class PrimaryKey : ObKey
        {
            private System.Guid f__ID;

            public PrimaryKey(OdbDataProvider _provider, System.Guid p__ID) : 
                    base(_provider)
            {
                this.f__ID = p__ID;
            }

            /// <summary>
            /// Copies the first element of another key's Keys array, which must be a boxed Guid or
            /// the cast throws.
            /// </summary>
            public PrimaryKey(ObKey key) : 
                    base(key)
            {
                object[] keys = key.Keys();
                this.f__ID = (System.Guid)keys[0];
            }

            public PrimaryKey(OdbDataProvider _provider, System.DBNull _null) : 
                    base(_provider, _null)
            {
            }

            /// <summary>
            /// The argument must be a Post.PrimaryKey, or the cast throws InvalidCastException.
            /// </summary>
            protected override bool KeysEqual(ObKey key)
            {
                return this.f__ID == ((Post.PrimaryKey)key).f__ID;
            }

            protected override int KeysHash()
            {
                return this.f__ID.GetHashCode();
            }

            public override object[] Keys()
            {
                object[] keys = new object[1];
                keys[0] = this.f__ID;
                return keys;
            }
        }

        /// <summary>
        /// Foreign key on ParentID, built either from a Guid, from another key's first element, or
        /// as DBNull. Relation queries for DirectChildPosts pass this post's primary key to the
        /// ObKey constructor.
        /// </summary>
        public class FK__Parent : ObKey
        {
            private System.Guid f__ParentID;

            public FK__Parent(OdbDataProvider _provider, System.Guid p__ParentID) : 
                    base(_provider)
            {
                this.f__ParentID = p__ParentID;
            }

            public FK__Parent(ObKey key) : 
                    base(key)
            {
                object[] keys = key.Keys();
                this.f__ParentID = (System.Guid)keys[0];
            }

            public FK__Parent(OdbDataProvider _provider, System.DBNull _null) : 
                    base(_provider, _null)
            {
            }

            protected override bool KeysEqual(ObKey key)
            {
                return this.f__ParentID == ((Post.FK__Parent)key).f__ParentID;
            }

            protected override int KeysHash()
            {
                return this.f__ParentID.GetHashCode();
            }

            public override object[] Keys()
            {
                object[] keys = new object[1];
                keys[0] = this.f__ParentID;
                return keys;
            }
        }

        /// <summary>
        /// Foreign key on ThreadID, with the same three constructors and single-Guid equality as
        /// FK__Parent.
        /// </summary>
        public class FK__Thread : ObKey
        {
            private System.Guid f__ThreadID;

            public FK__Thread(OdbDataProvider _provider, System.Guid p__ThreadID) : 
                    base(_provider)
            {
                this.f__ThreadID = p__ThreadID;
            }

            public FK__Thread(ObKey key) : 
                    base(key)
            {
                object[] keys = key.Keys();
                this.f__ThreadID = (System.Guid)keys[0];
            }

            public FK__Thread(OdbDataProvider _provider, System.DBNull _null) : 
                    base(_provider, _null)
            {
            }

            protected override bool KeysEqual(ObKey key)
            {
                return this.f__ThreadID == ((Post.FK__Thread)key).f__ThreadID;
            }

            protected override int KeysHash()
            {
                return this.f__ThreadID.GetHashCode();
            }

            public override object[] Keys()
            {
                object[] keys = new object[1];
                keys[0] = this.f__ThreadID;
                return keys;
            }
        }

        /// <summary>
        /// Composite foreign key (Application, ParentForumID) pointing at a Forum. Keys returns
        /// them in that order, matching the order the ForumID setter reads from the forum's primary
        /// key.
        /// </summary>
        public class FK__ForumID : ObKey
        {
            private string f__Application;
            private System.Guid f__ParentForumID;

            public FK__ForumID(OdbDataProvider _provider, string p__Application, System.Guid p__ParentForumID) : 
                    base(_provider)
            {
                this.f__Application = p__Application;
                this.f__ParentForumID = p__ParentForumID;
            }

            public FK__ForumID(ObKey key) : 
                    base(key)
            {
                object[] keys = key.Keys();
                this.f__Application = (string)keys[0];
                this.f__ParentForumID = (System.Guid)keys[1];
            }

            public FK__ForumID(OdbDataProvider _provider, System.DBNull _null) : 
                    base(_provider, _null)
            {
            }

            /// <summary>
            /// Application is compared with the string equality operator, which is ordinal and
            /// case-sensitive. Both parts must match for the keys to be equal.
            /// </summary>
            protected override bool KeysEqual(ObKey key)
            {
                return ((this.f__Application == ((Post.FK__ForumID)key).f__Application) 
                            && (this.f__ParentForumID == ((Post.FK__ForumID)key).f__ParentForumID));
            }

            protected override int KeysHash()
            {
                return ObKey.AddHash(this.f__Application.GetHashCode(), this.f__ParentForumID.GetHashCode());
            }

            public override object[] Keys()
            {
                object[] keys = new object[2];
                keys[0] = this.f__Application;
                keys[1] = this.f__ParentForumID;
                return keys;
            }
        }
        #endregion

        #region Public Relation Node Classes
        
        /// <summary>
        /// Typed relation over Post with no added behaviour. The link property name given to the
        /// base (here "Thread") selects which link of the child posts points back to the parent.
        /// </summary>
        public class Relation__ChildPosts : Relation<Post>
        {
            public Relation__ChildPosts(IOdbClass parent, string linkProperty, bool fLoaded) : 
                    base(parent, linkProperty, fLoaded)
            {
            }
        }
        
        /// <summary>
        /// Typed relation over Post built with the "Parent" link property, so it holds only posts
        /// whose Parent is this post.
        /// </summary>
        public class Relation__DirectChildPosts : Relation<Post>
        {
            public Relation__DirectChildPosts(IOdbClass parent, string linkProperty, bool fLoaded) : 
                    base(parent, linkProperty, fLoaded)
            {
            }
        }
        #endregion
    }
}
