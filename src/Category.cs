/*
 * Maps a forum category to the sf_frm_Category table, keyed by Application plus a Guid ID, with a
 * unique name and a transient relation to its forums. Each column is kept twice, as a current
 * value and an original one: loading fills both, commit copies current into original, and undo
 * copies original back. Create, attach, join, leave and delete pass the object's state, provider,
 * cache and transaction by ref to OdbClassHelper. During verification the category raises an
 * executing event on the forum provider and, unless that is cancelled, an executed event when its
 * transaction ends commit.
 */
namespace Telerik.Forums.Data 
{
	using Nolics.ORMapper.Base;
	using System;
	using System.Collections;
	using System.ComponentModel;

	[DataSource()]
	[NObject(ClassName = "ForumCategory", TableName = "sf_frm_Category")]
	public class Category: ICategory, IOdbEventDelete, IOdbEventVerify, IOdbClass, IOdbView, INotifyPropertyChanged
	{
		#region Collections
		IList ICategory.Forums {get {return Forums;}}
		/// <summary>
		/// Goes through the Forums getter, so each count first auto-refreshes the relation.
		/// </summary>
		public int ForumsCount{get{return this.Forums.Count;}}
		#endregion Collections

		#region  Public Class Methods
		private DefaultProvider			provider;
		/// <summary>
		/// Looked up once, by the name of the attached data provider, in ForumManager.Providers and
		/// then cached; it needs a provider attached first, and the cast throws if the registered
		/// provider is not a DefaultProvider.
		/// </summary>
		internal DefaultProvider		DefaultForumProvider
		{
			get 
				{
				if (provider == null) 
					{
					provider = (DefaultProvider)ForumManager.Providers[ ((IOdbView)this).Provider.Name];
				}
				return provider;
			}
		}
		public void DeleteObject() 
			{ }

		/// <summary>
		/// Saved by VerifyObject so the later end-of-commit handler reports the same action that
		/// was verified.
		/// </summary>
		OdbObjectStates						executeState;
		/// <summary>
		/// Maps New to a create action, Deleted to a delete action and every other state to an
		/// update, then lets the forum provider veto the action through args.Cancel.
		/// </summary>
		public void VerifyObject() 
			{ 
			IOdbClass obj = this;
			ExecutingEventArgs args = null;
			executeState = obj.CurrentState;
			switch (executeState)
				{
				case OdbObjectStates.New:			args = new ExecutingEventArgs("CreateCategory", this); break;
				case OdbObjectStates.Deleted:		args = new ExecutingEventArgs("DeleteCategory", this); break;
				default:							args = new ExecutingEventArgs("UpdateCategory", this);break;
				}	//switch

			// Captured before the provider handlers run, so the commit subscription uses the
			// transaction the object was in at verification.
			Transaction tran = obj.CurrentTransaction;
			DefaultForumProvider.OnExecuting(args);
			// A cancelled action takes the object out of its transaction; otherwise the executed
			// event is deferred until the commit ends.
			if (args.Cancel)
				obj.CurrentTransaction.Leave(obj);
			else
				{
				tran.EndCommit +=new EventHandler(transaction_EndCommit);
				}	//if
			}	//VerifyObject

		/// <summary>
		/// Reads the saved executeState rather than the current state, so the action reported after
		/// commit matches the one approved in VerifyObject.
		/// </summary>
		private void transaction_EndCommit(object sender, System.EventArgs e)
			{
			ExecutedEventArgs args = null;
			switch (executeState)
				{
				case OdbObjectStates.New:			args = new ExecutedEventArgs("CreateCategory", ID, typeof(ICategory), this); break;
				case OdbObjectStates.Deleted:		args = new ExecutedEventArgs("DeleteCategory", ID, typeof(ICategory), this); break;
				default:							
					args = new ExecutedEventArgs("UpdateCategory", ID, typeof(ICategory), this); break;
				}	//switch
			DefaultForumProvider.OnExecuted(args);
			} //transaction_EndCommit
		#endregion  Public Class Methods


		#region Constructor
		public Category()
		{
			
			OdbClassHelper.ContructClass(this);
		}
		#endregion //Constructor

		#region Attributes
		OdbDataProvider IOdbView.Provider
		{
			get
			{
				return nn_provider; 
			}
		}

		ObDataCache IOdbView.Cache
		{
			get
			{
				return nn_cache; 
			}
		}

		OdbObjectStates IOdbClass.CurrentState 
		{
			get
			{
				return nn_state; 
			}
		}

		Transaction IOdbClass.CurrentTransaction 
		{
			get
			{
				return nn_transaction; 
			}
		}

		/// <summary>
		/// Application and ID form the primary key and are assigned through CheckCPAssign, while
		/// Name and Description use CheckAssign.
		/// </summary>
		[StringValue(Length=50)]
		[NControlProperty(NControlPropertyTypes.PrimaryKey)]
		public virtual string Application
		{
			get
			{
				return _fld__Application;
			}
			set
			{
				OdbClassHelper.CheckCPAssign(this, "Application", _fld__Application, value);
				_fld__Application= value;
				FirePropertyChanged("Application");
			}
		}

		/// <summary>
		/// Left as Guid.Empty until Create assigns a new Guid.
		/// </summary>
		[GuidValue(AutoGenGUID=true)]
		[NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal=1)]
		public virtual System.Guid ID
		{
			get
			{
				return _fld__ID;
			}
			set
			{
				OdbClassHelper.CheckCPAssign(this, "ID", _fld__ID, value);
				_fld__ID= value;
				FirePropertyChanged("ID");
			}
		}

		/// <summary>
		/// Limited to 128 characters and unique through Category_Name_idx; the length is enforced
		/// again in nn_verifyData.
		/// </summary>
		[StringValue(Length=128)]
		[Index("Category_Name_idx", Unique=true)]
		public virtual string Name
		{
			get
			{
				return _fld__Name;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Name", _fld__Name, value);
				_fld__Name= value;
				FirePropertyChanged("Name");
			}
		}

		[StringValue()]
		public virtual string Description
		{
			get
			{
				return _fld__Description;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Description", _fld__Description, value);
				_fld__Description= value;
				FirePropertyChanged("Description");
			}
		}

		/// <summary>
		/// The relation object is created lazily, but every read calls DoAutoRefresh with this
		/// category's key before returning.
		/// </summary>
		[RelationTo(Transient=true, ChildLinkProperty="Category")]
		public virtual Relation__Forums Forums
		{
			get
			{
				if (_fld__Forums == null)
					{
					_fld__Forums= new Relation__Forums(this, "Category", false);
					}
				_fld__Forums.DoAutoRefresh(new Forum.FK__Category( ((IOdbClass)this).GetPrimaryKey()));
				return _fld__Forums; 
			}
		}

		/// <summary>
		/// Shares the same backing field as Forums but skips the refresh; the load path uses it so
		/// loading does not trigger a refresh.
		/// </summary>
		public virtual Relation__Forums Forums_static
		{
			get
			{
				if (_fld__Forums == null)
					{
					_fld__Forums= new Relation__Forums(this, "Category", false);
					}
				return _fld__Forums; 
			}
		}
		#endregion //Attributes

		#region IControlProperty
		public  event PropertyChangedEventHandler PropertyChanged;

		public virtual void FirePropertyChanged(string propertyName)
		{
			OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
		}

		/// <summary>
		/// If either key part is unset, a DBNull key is returned instead of a real one; for
		/// example, Application "a" with ID Guid.Empty yields the DBNull key.
		/// </summary>
		ObKey IOdbClass.GetPrimaryKey() 
			{
					if (_fld__Application == null || 
							_fld__ID == Guid.Empty)
								return new Category.PrimaryKey(nn_provider, DBNull.Value);
						else
				return new Category.PrimaryKey(nn_provider, _fld__Application, _fld__ID);
			}
		#endregion //IControlProperty

		#region Load/Save
		/// <summary>
		/// Wraps the column reads between BeginLoadClass and EndLoadClass; the object EndLoadClass
		/// returns, not necessarily this one, is the result.
		/// </summary>
		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
			{
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
			}
		/// <summary>
		/// Each column is read twice: the false flag gives the current value and the true flag the
		/// original. A new, unloaded Forums relation replaces any earlier one on reload.
		/// </summary>
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
			{
			_fld__Application = (string)serInfo.GetValue("Application", false);
			_org__Application = (string)serInfo.GetValue("Application", true);
			_fld__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", false));
			_org__ID = GuidValueAttribute.ValueFromDS(serInfo.GetValue("ID", true));
			_fld__Name = (string)serInfo.GetValue("Name", false);
			_org__Name = (string)serInfo.GetValue("Name", true);
			_fld__Description = (string)serInfo.GetValue("Description", false);
			_org__Description = (string)serInfo.GetValue("Description", true);
			_fld__Forums = new Relation__Forums(this, "Category", false);


			}	//nn_LoadDSData

		void IOdbView.LoadedDSData(GroupLoader loader)
			{
			nn_LoadedDSData(loader);
			}
		/// <summary>
		/// Runs after the column data is in place, so the key built from Application and ID is
		/// valid when the forums are batch-loaded through the GroupLoader.
		/// </summary>
		protected virtual void nn_LoadedDSData(GroupLoader loader)
			{
			Forums_static.LoadRelation2(loader, new Forum.FK__Category( ((IOdbClass)this).GetPrimaryKey()), null);


			}	//nn_LoadedDSData
		
		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
			{
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
			}
		/// <summary>
		/// Writes each column's current and original value; ID goes through ValueToDS, mirroring
		/// the ValueFromDS used on load.
		/// </summary>
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
			{
			serInfo.SetValue("Application", this, _fld__Application, _org__Application, typeof(string));
			serInfo.SetValue("ID", this, GuidValueAttribute.ValueToDS(_fld__ID), GuidValueAttribute.ValueToDS(_org__ID), typeof(System.Guid));
			serInfo.SetValue("Name", this, _fld__Name, _org__Name, typeof(string));
			serInfo.SetValue("Description", this, _fld__Description, _org__Description, typeof(string));
			}
		#endregion //Load/Save

		#region DataProvider

		/// <summary>
		/// A Guid.Empty ID is replaced before nn_committed runs, so the new ID becomes the original
		/// baseline; CreateClass then records the transaction, provider and cache.
		/// </summary>
		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
			{
			if (_fld__ID == Guid.Empty)
				_fld__ID = System.Guid.NewGuid();
			nn_committed() ;
			OdbClassHelper.CreateClass (this, tran, provider, cache, ref nn_state, ref nn_provider, ref nn_cache);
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
		/// The forum check runs before DeleteClass changes the object's state.
		/// </summary>
		public virtual  void Delete()
			{
			// Verify childs
			nn_DeleteObject();
			OdbClassHelper.DeleteClass(this, ref nn_state);
			}

		protected virtual void nn_DeleteObject()
			{
			this.Forums.CheckDelete(new Forum.FK__Category( ((IOdbClass)this).GetPrimaryKey()), "Category");
			}

		/// <summary>
		/// Verifies the class through OdbClassHelper and then applies the column length limits.
		/// </summary>
		void IOdbClass.BeginCommit()
			{
			OdbClassHelper.VerifyClass(this);
			nn_verifyData();
			}

		/// <summary>
		/// The limits mirror the StringValue lengths: a 50-character Application passes and 51
		/// throws. Null values and Description are not checked.
		/// </summary>
		protected virtual void nn_verifyData()
			{
			if (Application != null && Application.Length > 50)
				throw new LengthException("Application", 50);
			if (Name != null && Name.Length > 128)
				throw new LengthException("Name", 128);
			
			}

		void IOdbClass.Join(Transaction tran)
			{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
			}

		/// <summary>
		/// Leaving with undo restores the original values; otherwise the current values become the
		/// new originals.
		/// </summary>
		void IOdbClass.Leave(Transaction tran, bool undo)
			{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			if (undo)
				nn_undo();
			else
				nn_committed();
			}

		/// <summary>
		/// For example, Name loaded as "A" and set to "B" returns to "A" here.
		/// </summary>
		protected virtual void nn_undo()
			{
			_fld__Application = _org__Application;
			_fld__ID = _org__ID;
			_fld__Name = _org__Name;
			_fld__Description = _org__Description;


			}	//undo

		/// <summary>
		/// After this, Name "B" becomes the baseline that a later undo returns to.
		/// </summary>
		protected virtual void nn_committed()
			{
			_org__Application = _fld__Application;
			_org__ID = _fld__ID;
			_org__Name = _fld__Name;
			_org__Description = _fld__Description;


			}	//committed

		ObKey IOdbClass.GetForeignKey(int index)
			{
			return nn_GetForeignKey(index);
			}

		ObKey IOdbClass.GetForeignKey(Type keyType)
			{
			return nn_GetForeignKey(keyType);
			}

		/// <summary>
		/// Both overloads return null for any index or type; they are virtual so a subclass can
		/// override them.
		/// </summary>
		protected virtual ObKey nn_GetForeignKey(int index)
			{
 
				return null;

			}

		protected virtual  ObKey nn_GetForeignKey(Type keyType)
			{
 
				return null;

			}
		
		#endregion //DataProvider
		#region  Data Members Declaration
		/// <summary>
		/// Owned by OdbClassHelper, which updates these fields through ref parameters during load,
		/// create, attach, join, leave and delete.
		/// </summary>
		private OdbObjectStates			nn_state;
		private OdbDataProvider			nn_provider;
		private ObDataCache				nn_cache;
		private Transaction				nn_transaction;
		/// <summary>
		/// _fld__ fields hold the values being edited and _org__ fields hold the last loaded or
		/// committed values used by undo and by saving.
		/// </summary>
		private System.String			_fld__Application;
		private System.String			_org__Application;
		private System.Guid				_fld__ID;
		private System.Guid				_org__ID;
		private System.String			_fld__Name;
		private System.String			_org__Name;
		private System.String			_fld__Description;
		private System.String			_org__Description;
		private Relation__Forums			_fld__Forums;

		#endregion  Data Members Declaration

		#region  PrimaryKey Class
		/// <summary>
		/// ForumCategory::PrimaryKey
		/// </summary>
		public class PrimaryKey: ObKey
		{
			#region Constructors
			public PrimaryKey(OdbDataProvider _provider, System.String p__Application, System.Guid p__ID):base(_provider)
			{
				f__Application = p__Application;
				f__ID = p__ID;
			}
			/// <summary>
			/// Expects Keys() in the order Application then ID, the same order this class's Keys
			/// method produces.
			/// </summary>
			public PrimaryKey(ObKey key): base(key)
			{
				object []val = key.Keys();
				this.f__Application = (System.String)val[0];
				this.f__ID = (System.Guid)val[1];
			}

			/// <summary>
			/// Builds the empty key that GetPrimaryKey returns when Application or ID is unset.
			/// </summary>
			public PrimaryKey(OdbDataProvider _provider, DBNull _null):base(_provider, _null)
			{
			}
			#endregion Constructors

			#region Public Instance Methods
			#endregion Public Instance Methods

			#region Protected Instance Methods
			/// <summary>
			/// Casts the argument to PrimaryKey and compares both parts by value, string equality
			/// for Application and Guid equality for ID.
			/// </summary>
			protected override bool KeysEqual(ObKey key)
			{
				return ( (((PrimaryKey)key).f__Application == this.f__Application) && (((PrimaryKey)key).f__ID == this.f__ID));
			}

			/// <summary>
			/// Combines the hashes of both key parts, so keys that are equal under KeysEqual hash
			/// alike.
			/// </summary>
			protected override int KeysHash()
			{
				return ObKey.AddHash(f__Application.GetHashCode(), f__ID.GetHashCode());
			}

			public override object[] Keys()
			{
				object[] keys = new object[2];
				keys[0] = f__Application;
				keys[1] = f__ID;
				return keys;
			}
			#endregion Protected Instance Methods

			#region Public Instance Properties
			#endregion Public Instance Properties

			#region Fields
			private System.String	f__Application;
			private System.Guid	f__ID;
			#endregion Fields
		}	//PrimaryKey
		#endregion //PrimaryKey Class

		#region RelationClasses
		/// <summary>
		/// A typed relation of Forum objects linked back to the category through Forum's Category
		/// property.
		/// </summary>
		public class Relation__Forums :Relation<Forum> 
			{
			public Relation__Forums(IOdbClass parent, string linkProperty,
				bool fLoaded) : base(parent, linkProperty, fLoaded) {}
			}
		#endregion //RelationClasses

	}	//class
}	//namespace
