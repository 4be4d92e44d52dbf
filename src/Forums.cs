/*
 * Maps a forum record to an object that keeps every column twice: the current value in a `_fld__`
 * field and the last committed value in an `_org__` field. Setters go through `OdbClassHelper`
 * checks and raise `PropertyChanged`. The forum is identified by Application plus ID, links to its
 * category by Application plus CategoryID, and reaches its posts through a relation keyed on
 * ForumID. Within a transaction it joins, is checked in `BeginCommit`, and on `Leave` either
 * restores the `_org__` values or copies the current values over them. `VerifyObject` raises an
 * executing event on the forum provider, and `transaction_EndCommit` later raises the matching
 * executed event, both using the state saved in `executeState`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Nolics.ORMapper.Base;

using Telerik.DataAccess.CustomTypes;

namespace Telerik.Forums.Data
{
#pragma warning disable 1591	// Missing XML comment for publicly visible type or member
    /// <summary>
    /// Persisted to table `sf_frm_Forum`; the delete and verify hooks of `IOdbEventDelete` and
    /// `IOdbEventVerify` are `DeleteObject` and `VerifyObject` below.
    /// </summary>
    [NObject(TableName="sf_frm_Forum"),DataSource]
    public class Forum : Telerik.Forums.Data.IForum, IOdbEventDelete, IOdbEventVerify, IOdbClass, IOdbView, INotifyPropertyChanged
    {
		/// <summary>
		/// Cache for `DefaultForumProvider`; null until that property is first read.
		/// </summary>
		private DefaultProvider provider;
		/// <summary>
		/// Saved by `VerifyObject` and read back in `transaction_EndCommit`, so the executed event
		/// names the same action (create, delete or update) that the executing event named,
		/// whatever the object's state is when the commit ends.
		/// </summary>
		private OdbObjectStates executeState;

	/// <summary>
	/// Interface view of the category link. The setter only changes CategoryID and leaves
	/// Application as it is; a non-null value must be a `Category` for the cast to succeed.
	/// </summary>
	ICategory IForum.Category
	{
		get 
		{ 
			return this.Category;
		}
		set
		{
			this.CategoryID = (value != null) ? ((Category)value).ID : Guid.Empty;
		}
	}

	IList IForum.Posts
	{
		get 
		{ 
			return this.Posts;
		}
	}

	/// <summary>
	/// Reads `Posts`, so each call refreshes the relation before counting.
	/// </summary>
	public int PostsCount 
	{ 
		get 
		{ 
			return this.Posts.Count;
		}
	}

	/// <summary>
	/// Counts threads by fetching the full thread list and taking its `Count`.
	/// </summary>
	public int ThreadsCount 
	{ 
		get 
		{ 
			// The forum provider is looked up by the name of this object's data provider, so the
			// two must be registered under the same name.
			ForumProvider provider = ForumManager.Providers[((IOdbView)this).Provider.Name];
			return provider.GetForumThreads(this.ID, false).Count;
		}
	}

	/// <summary>
	/// Casts the named forum provider to `DefaultProvider` and caches it; later changes to the data
	/// provider are not reflected once the cache is set.
	/// </summary>
	internal DefaultProvider DefaultForumProvider
	{
		get
		{
			if (provider == null)
			{
				provider = (DefaultProvider)ForumManager.Providers[((IOdbView)this).Provider.Name];
			}
			return provider; 
		}
	}
    
       /// <summary>
       /// Delete hook: each post of this forum is deleted in the forum's current transaction, so
       /// the posts go together with the forum when it commits.
       /// </summary>
       public void DeleteObject()
       {
           //If any post is posted on this forum, they should be delete too
           if(this.Posts.Count > 0)
           {
               Transaction tran    = ((IOdbClass)(this)).CurrentTransaction;
               // Iterates a copy of the unrefreshed relation, so deleting through the transaction
               // does not enumerate the relation itself.
               List<Post> postList = new List<Post>(this.Posts_static);
               foreach (Post item in postList)
               {
                   tran.Delete(item);
               }            
           }
       }

		/// <summary>
		/// Maps the current state to an action name: New gives "CreateForum", Deleted gives
		/// "DeleteForum", and every other state gives "UpdateForum". That name goes to the
		/// provider's `OnExecuting` before the commit proceeds.
		/// </summary>
		public void VerifyObject()
		{
			IOdbClass odbClass = this;
			ExecutingEventArgs args = null;
			// Stored in a field because `transaction_EndCommit` needs the same state later.
			executeState = odbClass.CurrentState;
		
			switch(executeState)
			{
				case OdbObjectStates.New : 
					args = new ExecutingEventArgs("CreateForum", this);
					break;
				case OdbObjectStates.Deleted : 
					args = new ExecutingEventArgs("DeleteForum", this);
					break;
				default : 
					args = new ExecutingEventArgs("UpdateForum", this);
					break;
			}
		
			// Taken before `OnExecuting` runs, so the handler is attached to the transaction the
			// object was in when verification began.
			Transaction tran = odbClass.CurrentTransaction;
		
			this.DefaultForumProvider.OnExecuting(args);
			
			// When a listener sets `Cancel`, no end-of-commit handler is attached, so no executed
			// event follows.
			if (!args.Cancel) 
			{ 
				tran.EndCommit += new EventHandler(this.transaction_EndCommit);
			}
			else 
			{
				// On cancel, the object leaves its current transaction instead.
				odbClass.CurrentTransaction.Leave(odbClass);
			}
		}

		/// <summary>
		/// Runs when the transaction raises `EndCommit` and reports the action together with this
		/// forum's ID and the `IForum` type, so listeners can identify the changed object.
		/// </summary>
		private void transaction_EndCommit(object sender, EventArgs e)
		{
			ExecutedEventArgs args = null;

			switch(executeState)
			{
				case OdbObjectStates.New : 
					args = new ExecutedEventArgs("CreateForum", this.ID, typeof(IForum), this);
					break;
				case OdbObjectStates.Deleted : 
					args = new ExecutedEventArgs("DeleteForum", this.ID, typeof(IForum), this);
					break;
				default	: 
					args = new ExecutedEventArgs("UpdateForum", this.ID, typeof(IForum), this);
					break;
			}

			this.DefaultForumProvider.OnExecuted(args);
		}


        /// <summary>
        /// Registers the new instance with the mapper before any field is set.
        /// </summary>
        public Forum()
        {
            OdbClassHelper.ContructClass(this);
        }

        /// <summary>
        /// Set only by reference through the `OdbClassHelper` calls in `Create`, `Attach` and
        /// `EndLoadClass`; the interface exposes it read-only.
        /// </summary>
        private OdbDataProvider nn_provider;
        OdbDataProvider IOdbView.Provider
        {
            get {return nn_provider;}
        }

        private ObDataCache nn_cache;
        ObDataCache IOdbView.Cache
        {
            get {return nn_cache;}
        }

        /// <summary>
        /// Lifecycle state (for example New or Deleted), written by reference in the create, load,
        /// attach, join, leave, delete and undelete paths.
        /// </summary>
        private OdbObjectStates nn_state;
        OdbObjectStates IOdbClass.CurrentState
        {
            get {return nn_state;}
        }

        /// <summary>
        /// Transaction the object belongs to; set by `JoinTransaction` and `LeaveTransaction`.
        /// </summary>
        private Transaction nn_transaction;
        Transaction IOdbClass.CurrentTransaction
        {
            get {return nn_transaction;}
        }

        /// <summary>
        /// First primary-key column. The `_org__` twin holds the value as of the last load or
        /// commit, and `nn_undo` restores from it.
        /// </summary>
        private string _fld__Application;
        private string _org__Application;
        /// <summary>
        /// Key columns use `CheckCPAssign` rather than `CheckAssign`. Application is also part of
        /// the category link, so changing it drops the resolved `Category` and refreshes that
        /// foreign key.
        /// </summary>
        [NControlProperty(NControlPropertyTypes.PrimaryKey),StringValue(Length=50)]
        virtual public string Application
        {
            get {return _fld__Application;}
            set
            {
                OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
                _fld__Application = value;
                FirePropertyChanged("Application");
                _fld__Category.Unresolve();
                OdbClassHelper.UpdateFK(this, typeof(Forum.FK__Category));
            }
        }
        private Guid _fld__ID;
        private Guid _org__ID;
        /// <summary>
        /// Second primary-key column. `Create` fills an empty ID with a new Guid.
        /// </summary>
        [NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal=1),GuidValue(AutoGenGUID=true)]
        virtual public Guid ID
        {
            get {return _fld__ID;}
            set
            {
                OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value);
                _fld__ID = value;
                FirePropertyChanged("ID");
            }
        }
        private string _fld__Name;
        private string _org__Name;
        /// <summary>
        /// The 128-character limit is enforced in `nn_verifyData` at commit time, not in the
        /// setter.
        /// </summary>
        [StringValue(Length=128)]
        virtual public string Name
        {
            get {return _fld__Name;}
            set
            {
                OdbClassHelper.CheckAssign(this, "Name", _fld__Name, value);
                _fld__Name = value;
                FirePropertyChanged("Name");
            }
        }
        private string _fld__Description;
        private string _org__Description;
        [StringValue]
        virtual public string Description
        {
            get {return _fld__Description;}
            set
            {
                OdbClassHelper.CheckAssign(this, "Description", _fld__Description, value);
                _fld__Description = value;
                FirePropertyChanged("Description");
            }
        }
        private DateTime _fld__DateCreated;
        private DateTime _org__DateCreated;
        [UtcDateTimeValue]
        virtual public DateTime DateCreated
        {
            get {return _fld__DateCreated;}
            set
            {
                OdbClassHelper.CheckAssign(this, "DateCreated", _fld__DateCreated, value);
                _fld__DateCreated = value;
                FirePropertyChanged("DateCreated");
            }
        }
        private bool _fld__DenyAnonymous;
        private bool _org__DenyAnonymous;
        [BooleanValue]
        virtual public bool DenyAnonymous
        {
            get {return _fld__DenyAnonymous;}
            set
            {
                OdbClassHelper.CheckAssign(this, "DenyAnonymous", _fld__DenyAnonymous, value);
                _fld__DenyAnonymous = value;
                FirePropertyChanged("DenyAnonymous");
            }
        }
        private bool _fld__ModeratePosts;
        private bool _org__ModeratePosts;
        [BooleanValue]
        virtual public bool ModeratePosts
        {
            get {return _fld__ModeratePosts;}
            set
            {
                OdbClassHelper.CheckAssign(this, "ModeratePosts", _fld__ModeratePosts, value);
                _fld__ModeratePosts = value;
                FirePropertyChanged("ModeratePosts");
            }
        }
        /// <summary>
        /// Stored as an int column; see `nn_SaveDSData` and `nn_LoadDSData`.
        /// </summary>
        private ForumStatus _fld__Status;
        private ForumStatus _org__Status;
        [EnumValue]
        virtual public ForumStatus Status
        {
            get {return _fld__Status;}
            set
            {
                OdbClassHelper.CheckAssign(this, "Status", _fld__Status, value);
                _fld__Status = value;
                FirePropertyChanged("Status");
            }
        }
        /// <summary>
        /// Changing CategoryID invalidates the resolved category in the same way the Application
        /// setter does.
        /// </summary>
        private Guid _fld__CategoryID;
        private Guid _org__CategoryID;
        [GuidValue]
        virtual public Guid CategoryID
        {
            get {return _fld__CategoryID;}
            set
            {
                OdbClassHelper.CheckAssign(this, "CategoryID", _fld__CategoryID, value);
                _fld__CategoryID = value;
                FirePropertyChanged("CategoryID");
                _fld__Category.Unresolve();
                OdbClassHelper.UpdateFK(this, typeof(Forum.FK__Category));
            }
        }
        /// <summary>
        /// Lazily resolved link to the category identified by (Application, CategoryID).
        /// </summary>
        private LinkToValue<Category> _fld__Category;
        [LinkTo(LinkFields="Application,CategoryID", Indexed=true, Constraint=ConstraintModes.cNoIndexConstraint)]
        virtual public Category Category
        {
            // Resolves to null when either link column is unset, for example CategoryID ==
            // Guid.Empty; otherwise it resolves through a `Category.PrimaryKey` built from this
            // object's provider.
            get
            {
                if ((_fld__Application == null) || (_fld__CategoryID == Guid.Empty)) _fld__Category.ResolveNull();
                else   _fld__Category.Resolve(
                         new Category.PrimaryKey(((IOdbView)this).Provider,_fld__Application,_fld__CategoryID),this);
                return _fld__Category.Value;
            }
            // Application is shared by this forum's key and the link. Assigning null therefore
            // also sets Application to null, and assigning a category copies that category's
            // Application into this forum.
            set
            {
                OdbClassHelper.CheckLinkAssign(this, "Category", _fld__Category, value);
                if (value == null) {Application = null; CategoryID = Guid.Empty;}
                else
                {
                    // Expects element 0 of the category key to be the Application string and
                    // element 1 the ID Guid; any other shape makes these casts throw.
                    Object[] subKeys = ((IOdbClass)(value)).GetPrimaryKey().Keys();
                    Application = (string)subKeys[0];
                    CategoryID = (Guid)subKeys[1];
                }
            }
        }
        /// <summary>
        /// Created on first access; also replaced with a fresh relation on every load.
        /// </summary>
        private Relation__Posts _fld__Posts;
        [RelationTo(Transient=true, ChildLinkProperty="ForumID")]
        virtual public Relation__Posts Posts
        {
            // Each read refreshes the relation against a foreign key built from this forum's
            // current primary key. `Posts_static` returns the same object without that refresh.
            get
            {
                if (_fld__Posts == null) _fld__Posts = new Relation__Posts(this, "ForumID", false);
                _fld__Posts.DoAutoRefresh(new Post.FK__ForumID(((IOdbClass)this).GetPrimaryKey()));
                return _fld__Posts;
            }
        }
        virtual public Relation__Posts Posts_static
        {
            get
            {
                if (_fld__Posts == null) _fld__Posts = new Relation__Posts(this, "ForumID", false);
                return _fld__Posts;
            }
        }

        /// <summary>
        /// Two-part key. Equality compares both Application and ID, the hash combines both, and
        /// `Keys` returns them in the order [Application, ID] that the copy constructor reads back.
        /// </summary>
        public class PrimaryKey : ObKey
        {
            private string f__Application;
            private Guid f__ID;
            public PrimaryKey(OdbDataProvider _provider, string p__Application, Guid p__ID) : base(_provider)
            {
                f__Application = p__Application;
                f__ID = p__ID;
            }
            public PrimaryKey(ObKey key) : base(key)
            {
                object[] values = key.Keys();
                f__Application = (string)values[0];
                f__ID = (Guid)values[1];
            }
            /// <summary>
            /// Builds the key used for an object whose key columns are not both set; see
            /// `GetPrimaryKey`.
            /// </summary>
            public PrimaryKey(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
            {
            }
            /// <summary>
            /// The argument is cast to `PrimaryKey`, so it must be a key of this same type.
            /// </summary>
            protected override bool KeysEqual(ObKey key)
            {
                return (f__Application == ((PrimaryKey)key).f__Application) && (f__ID == ((PrimaryKey)key).f__ID);
            }
            protected override int KeysHash()
            {
                return AddHash(f__Application.GetHashCode(), f__ID.GetHashCode());
            }
            public override object[] Keys()
            {
                Object[] values = new Object[2];
                values[0] = f__Application;
                values[1] = f__ID;
                return values;
            }
        }
        /// <summary>
        /// Foreign key to the category, with the same layout and order as `PrimaryKey` but holding
        /// (Application, CategoryID).
        /// </summary>
        public class FK__Category : ObKey
        {
            private string f__Application;
            private Guid f__CategoryID;
            public FK__Category(OdbDataProvider _provider, string p__Application, Guid p__CategoryID) : base(_provider)
            {
                f__Application = p__Application;
                f__CategoryID = p__CategoryID;
            }
            public FK__Category(ObKey key) : base(key)
            {
                object[] values = key.Keys();
                f__Application = (string)values[0];
                f__CategoryID = (Guid)values[1];
            }
            public FK__Category(OdbDataProvider _provider, System.DBNull _null) : base(_provider, _null)
            {
            }
            protected override bool KeysEqual(ObKey key)
            {
                return (f__Application == ((FK__Category)key).f__Application) && (f__CategoryID == ((FK__Category)key).f__CategoryID);
            }
            protected override int KeysHash()
            {
                return AddHash(f__Application.GetHashCode(), f__CategoryID.GetHashCode());
            }
            public override object[] Keys()
            {
                Object[] values = new Object[2];
                values[0] = f__Application;
                values[1] = f__CategoryID;
                return values;
            }
        }
        /// <summary>
        /// Typed relation from a forum to its posts.
        /// </summary>
        public class Relation__Posts : Relation<Post>
        {
            public Relation__Posts(IOdbClass parent, string linkProperty, bool fLoaded) : base(parent, linkProperty, fLoaded)
            {
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Overridable so subclasses can react to every setter, since each setter calls it after
        /// storing the value.
        /// </summary>
        virtual public void FirePropertyChanged(string propertyName)
        {
            OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
        }

        /// <summary>
        /// A forum whose Application is null or whose ID is still Guid.Empty gets the null form of
        /// the key. `Create` fills the ID, after which the two-value key is returned.
        /// </summary>
        ObKey IOdbClass.GetPrimaryKey()
        {
            if ((_fld__Application == null) || (_fld__ID == Guid.Empty))
            {
                return new Forum.PrimaryKey(nn_provider, System.DBNull.Value);
            }
            else
            {
                return new Forum.PrimaryKey(nn_provider,_fld__Application,_fld__ID);
            }
        }

        /// <summary>
        /// The load is wrapped: `BeginLoadClass` runs first, then the columns are read, then
        /// `EndLoadClass` fills the state, transaction, provider and cache fields by reference and
        /// supplies the return value.
        /// </summary>
        IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
        {
            OdbClassHelper.BeginLoadClass(this,serInfo);
#pragma warning disable 162	// Unreachable code detected
            {
            //Read loaded object
            nn_LoadDSData(serInfo);
            //Return the object
            return OdbClassHelper.EndLoadClass(this,serInfo,ref nn_state,ref nn_transaction,ref nn_provider,ref nn_cache);
            }
#pragma warning restore 162
        }

        /// <summary>
        /// Reads each column twice: the flag false gives the current value for `_fld__` and true
        /// gives the original for `_org__`. This keeps pending changes distinguishable after a
        /// reload.
        /// </summary>
        protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
        {
#pragma warning disable 162	// Unreachable code detected
            {
            _fld__Application = (string)serInfo.GetValue("Application", false);
            _org__Application = (string)serInfo.GetValue("Application", true);
            _fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
            _org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
            _fld__Name = (string)serInfo.GetValue("Name", false);
            _org__Name = (string)serInfo.GetValue("Name", true);
            _fld__Description = (string)serInfo.GetValue("Description", false);
            _org__Description = (string)serInfo.GetValue("Description", true);
            _fld__DateCreated = UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("DateCreated", false));
            _org__DateCreated = UtcDateTimeValueAttribute.ValueFromDS(serInfo.GetValue("DateCreated", true));
            _fld__DenyAnonymous = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("DenyAnonymous", false));
            _org__DenyAnonymous = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("DenyAnonymous", true));
            _fld__ModeratePosts = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("ModeratePosts", false));
            _org__ModeratePosts = BooleanValueAttribute.ValueFromDS(serInfo.GetValue("ModeratePosts", true));
            _fld__Status = (ForumStatus)EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", false));
            _org__Status = (ForumStatus)EnumValueAttribute.ValueFromDS(serInfo.GetValue("Status", true));
            _fld__CategoryID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("CategoryID", false));
            _org__CategoryID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("CategoryID", true));
            // The loaded link columns may differ from what was resolved before, so the cached
            // category is dropped and the posts relation is rebuilt.
            _fld__Category.Unresolve();
            _fld__Posts = new Relation__Posts(this, "ForumID", false);
            }
#pragma warning restore 162
        }

        void IOdbView.LoadedDSData(GroupLoader loader)
        {
            nn_LoadedDSData(loader);
        }
        /// <summary>
        /// After a group load, the category is preloaded only if `LoadedInGroup` says so. The posts
        /// relation is always filled from the loader, using this forum's key.
        /// </summary>
        protected virtual void nn_LoadedDSData(GroupLoader loader)
        {
            if (LinkToAttribute.LoadedInGroup(loader, null)) LinkToAttribute.PreloadLink(this.Category);
            Posts_static.LoadRelation2(loader, new Post.FK__ForumID(((IOdbClass)this).GetPrimaryKey()), null);
        }

        void IOdbView.SaveDSData(OdbSerializationSave serInfo)
        {
            OdbClassHelper.SaveClass(this,serInfo);
            nn_SaveDSData(serInfo);
        }

        /// <summary>
        /// Writes each column's current and original value. Booleans go through `SaveAsBool` and
        /// Status is written as an int, mirroring the conversions in `nn_LoadDSData`.
        /// </summary>
        protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
        {
#pragma warning disable 162	// Unreachable code detected
            {
            serInfo.SetValue("Application", this, _fld__Application, _org__Application, typeof(string));
            serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(Guid));
            serInfo.SetValue("Name", this, _fld__Name, _org__Name, typeof(string));
            serInfo.SetValue("Description", this, _fld__Description, _org__Description, typeof(string));
            serInfo.SetValue("DateCreated", this, UtcDateTimeValueAttribute.ValueToDS(_fld__DateCreated), UtcDateTimeValueAttribute.ValueToDS(_org__DateCreated), typeof(DateTime));
            serInfo.SetValue("DenyAnonymous", this, BooleanValueAttribute.SaveAsBool(_fld__DenyAnonymous), BooleanValueAttribute.SaveAsBool(_org__DenyAnonymous), typeof(bool));
            serInfo.SetValue("ModeratePosts", this, BooleanValueAttribute.SaveAsBool(_fld__ModeratePosts), BooleanValueAttribute.SaveAsBool(_org__ModeratePosts), typeof(bool));
            serInfo.SetValue("Status", this, (int)_fld__Status, (int)_org__Status, typeof(int));
            serInfo.SetValue("CategoryID", this, GuidValueAttribute.ValueToDS(_fld__CategoryID), GuidValueAttribute.ValueToDS(_org__CategoryID), typeof(Guid));
            }
#pragma warning restore 162
        }

        /// <summary>
        /// The ID is assigned before `nn_committed`, so the original values already include the
        /// generated key when `CreateClass` registers the object.
        /// </summary>
        virtual public void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
        {
            if(_fld__ID == Guid.Empty)
            {
                _fld__ID = System.Guid.NewGuid();
            }
            nn_committed();
            OdbClassHelper.CreateClass(this,tran,provider,cache,ref nn_state,ref nn_provider,ref nn_cache);
        }

    	void IOdbClass.Undelete()
    	{
    		OdbClassHelper.UndeleteClass(this, ref nn_state);
    	}

    	void IOdbView.Attach(OdbDataProvider provider, ObDataCache cache)
    	{
    		OdbClassHelper.AttachProvider(this, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
    	}

    	/// <summary>
    	/// The posts check in `nn_DeleteObject` runs before the state is changed to deleted.
    	/// </summary>
    	virtual public void Delete()
    	{
    	    nn_DeleteObject();
    		OdbClassHelper.DeleteClass(this,ref nn_state);
    	}

    	protected virtual void nn_DeleteObject()
    	{
    		// Passes the ForumID foreign key built from this forum's key to `CheckDelete` on the
    		// refreshed posts relation.
    		this.Posts.CheckDelete(new Post.FK__ForumID(((IOdbClass)this).GetPrimaryKey()), "ForumID");
    	}

        /// <summary>
        /// Runs the mapper's class verification first, then this class's own length checks; either
        /// one can stop the commit by throwing.
        /// </summary>
        void IOdbClass.BeginCommit()
        {
    		OdbClassHelper.VerifyClass(this);
    		nn_verifyData();
        }

        protected virtual void nn_verifyData()
        {
#pragma warning disable 162	// Unreachable code detected
            {
            // The limits match the `StringValue` lengths on the properties (50 and 128).
            // Description has no length given and is not checked; null values pass.
            if((Application != null) && (Application.Length > 50)) throw new LengthException("Application", 50);
            if((Name != null) && (Name.Length > 128)) throw new LengthException("Name", 128);
            }
#pragma warning restore 162
        }

        void IOdbClass.Join(Transaction tran)
        {
            OdbClassHelper.JoinTransaction(this, tran,ref nn_transaction,ref nn_state);
        }

        /// <summary>
        /// After leaving, an undo restores the `_fld__` values from `_org__`, while a commit copies
        /// the `_fld__` values into `_org__`.
        /// </summary>
        void IOdbClass.Leave(Transaction tran, bool undo)
        {
            OdbClassHelper.LeaveTransaction(this,tran,undo,ref nn_transaction,ref nn_state);
            if (undo) {nn_undo();} else {nn_committed();};
        }

        /// <summary>
        /// Category is unresolved because Application and CategoryID may have reverted. The posts
        /// relation is left as it is.
        /// </summary>
        protected virtual void nn_undo()
        {
            _fld__Application = _org__Application;
            _fld__ID = _org__ID;
            _fld__Name = _org__Name;
            _fld__Description = _org__Description;
            _fld__DateCreated = _org__DateCreated;
            _fld__DenyAnonymous = _org__DenyAnonymous;
            _fld__ModeratePosts = _org__ModeratePosts;
            _fld__Status = _org__Status;
            _fld__CategoryID = _org__CategoryID;
            _fld__Category.Unresolve();
        }

        /// <summary>
        /// Takes a snapshot of the current values as the new originals. It is also called by
        /// `Create`.
        /// </summary>
        protected virtual void nn_committed()
        {
            _org__Application = _fld__Application;
            _org__ID = _fld__ID;
            _org__Name = _fld__Name;
            _org__Description = _fld__Description;
            _org__DateCreated = _fld__DateCreated;
            _org__DenyAnonymous = _fld__DenyAnonymous;
            _org__ModeratePosts = _fld__ModeratePosts;
            _org__Status = _fld__Status;
            _org__CategoryID = _fld__CategoryID;
        }

        ObKey IOdbClass.GetForeignKey(int index)
        {
            return nn_GetForeignKey(index);
        }
        ObKey IOdbClass.GetForeignKey(Type keyType)
        {
            return nn_GetForeignKey(keyType);
        }

        /// <summary>
        /// Index 0 is the only foreign key; any other index returns null. If a link column is
        /// unset, the key is returned in its null form, as in `GetPrimaryKey`.
        /// </summary>
        protected virtual ObKey nn_GetForeignKey(int index)
        {
#pragma warning disable 162	// Unreachable code detected
            {
            switch(index)
            {
            case 0: 
                if ((_fld__Application == null) || (_fld__CategoryID == Guid.Empty)) return
                     new Forum.FK__Category(((IOdbView)this).Provider, System.DBNull.Value);
                else  return
                     new Forum.FK__Category(((IOdbView)this).Provider,_fld__Application,_fld__CategoryID);
            default: 
                return null;
            }
            }
#pragma warning restore 162
        }

        /// <summary>
        /// Same key as index 0, selected by type; any other type returns null.
        /// </summary>
        protected virtual ObKey nn_GetForeignKey(Type keyType)
        {
#pragma warning disable 162	// Unreachable code detected
            {
            if (keyType == typeof(Forum.FK__Category))
            {
                if ((_fld__Application == null) || (_fld__CategoryID == Guid.Empty)) return
                     new Forum.FK__Category(((IOdbView)this).Provider, System.DBNull.Value);
                else  return new Forum.FK__Category(((IOdbView)this).Provider,_fld__Application,
                     _fld__CategoryID);
            }
            else return null;
            }
#pragma warning restore 162
        }
    }

    /// <summary>
    /// Typed query over `Forum` objects.
    /// </summary>
    public class Forums : Query<Forum> {
        public Forums() : base()
        {
        }
    }
#pragma warning restore 1591	// Missing XML comment for publicly visible type or member
}
