/*
 * Maps one stored forum variable, a string Value keyed by Application and Name, onto the
 * sf_frm_Variable table through the object-relational mapper's interfaces. Each column is kept
 * twice: a current _fld__ copy and an _org__ copy of the last loaded or committed value. Loading
 * reads both row versions and saving hands both to the serializer. Leaving a transaction either
 * copies the originals back (undo) or copies the current values forward (commit). The mapper
 * state, transaction, provider and cache live in nn_ fields that OdbClassHelper fills through ref
 * parameters.
 */
namespace Telerik.Forums.Data 
{
	using Nolics.ORMapper.Base;
	using System;
	using System.ComponentModel;

	/// <summary>
	/// Persistent named value keyed by Application plus Name. A global variable is stored under
	/// application "_". Field values are tracked against their last committed copies so a
	/// transaction can roll them back.
	/// </summary>
	[DataSource()]
	[NObject(ClassName = "ForumVariable", TableName = "sf_frm_Variable")]
	public class Variable: IOdbClass, IOdbView, INotifyPropertyChanged
	{
		#region Constructor
		public Variable()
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
		/// Ordinal defaults to 0, so Application is the first key column when Upgrade orders the
		/// key by Ordinal, ahead of Name at 1.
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

		[StringValue(Length=50)]
		[NControlProperty(NControlPropertyTypes.PrimaryKey, Ordinal=1)]
		public virtual string Name
		{
			get
			{
				return _fld__Name;
			}
			set
			{
				OdbClassHelper.CheckCPAssign(this, "Name", _fld__Name, value);
				_fld__Name= value;
				FirePropertyChanged("Name");
			}
		}

		/// <summary>
		/// No Length is given and nn_verifyData checks none, so Value may be any length.
		/// </summary>
		[StringValue()]
		public virtual string Value
		{
			get
			{
				return _fld__Value;
			}
			set
			{
				OdbClassHelper.CheckAssign(this, "Value", _fld__Value, value);
				_fld__Value= value;
				FirePropertyChanged("Value");
			}
		}
		#endregion //Attributes

		#region IControlProperty
		public  event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Each setter calls this after storing the new value, so handlers read the updated
		/// property.
		/// </summary>
		public virtual void FirePropertyChanged(string propertyName)
		{
			OdbClassHelper.PropertyChanged(PropertyChanged, this, propertyName);
		}

		ObKey IOdbClass.GetPrimaryKey() 
			{
			// With either key part null the key is the DBNull one, which equals no key and hashes
			// to 0 without calling KeysHash, where a null part would throw on GetHashCode. For
			// example, Application "/example" with Name unset gives this null key.
			if (_fld__Application == null || _fld__Name == null)
				return new Variable.PrimaryKey(nn_provider, DBNull.Value);
			return new Variable.PrimaryKey(nn_provider, _fld__Application, _fld__Name);
			}
		#endregion //IControlProperty

		#region Load/Save
		IOdbView IOdbView.LoadDSData(OdbSerializationLoad serInfo)
			{
			OdbClassHelper.BeginLoadClass(this, serInfo);
			nn_LoadDSData(serInfo);
			return OdbClassHelper.EndLoadClass(this, serInfo, ref nn_state, ref nn_transaction, ref nn_provider, ref nn_cache);
			}
		protected virtual void nn_LoadDSData(OdbSerializationLoad serInfo)
			{
			// The false reads take the row's current version and the true reads its original one;
			// a null column loads as null.
			_fld__Application = (string)serInfo.GetValue("Application", false);
			_org__Application = (string)serInfo.GetValue("Application", true);
			_fld__Name = (string)serInfo.GetValue("Name", false);
			_org__Name = (string)serInfo.GetValue("Name", true);
			_fld__Value = (string)serInfo.GetValue("Value", false);
			_org__Value = (string)serInfo.GetValue("Value", true);
			}	//nn_LoadDSData

		void IOdbView.LoadedDSData(GroupLoader loader)
			{
			}
		
		void IOdbView.SaveDSData(OdbSerializationSave serInfo)
			{
			OdbClassHelper.SaveClass(this, serInfo);
			nn_SaveDSData(serInfo);
			}
		protected virtual void nn_SaveDSData(OdbSerializationSave serInfo)
			{
			// Both the current and the original value go out with each column, and null values are
			// sent as DBNull.
			serInfo.SetValue("Application", this, _fld__Application, _org__Application, typeof(string));
			serInfo.SetValue("Name", this, _fld__Name, _org__Name, typeof(string));
			serInfo.SetValue("Value", this, _fld__Value, _org__Value, typeof(string));
			}
		#endregion //Load/Save

		#region DataProvider

		public virtual void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache)
			{
			// Current values become the originals before the object is created, so a later undo
			// returns to what was set before Create rather than to null. A Name set to "theme"
			// before Create is restored to "theme" by an undo.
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
		public virtual  void Delete()
			{
			OdbClassHelper.DeleteClass(this, ref nn_state);
			}

		void IOdbClass.BeginCommit()
			{
			OdbClassHelper.VerifyClass(this);
			// Runs after the helper's VerifyClass; a LengthException thrown here leaves
			// BeginCommit by exception.
			nn_verifyData();
			}

		protected virtual void nn_verifyData()
			{
			// These limits match the StringValue lengths; a null value passes, and Value has no
			// limit.
			if (Application != null && Application.Length > 50)
				throw new LengthException("Application", 50);
			// A 51-character Name throws LengthException("Name", 50), whose message reads "Name is
			// longer than 50 characters."
			if (Name != null && Name.Length > 50)
				throw new LengthException("Name", 50);
			}

		void IOdbClass.Join(Transaction tran)
			{
			OdbClassHelper.JoinTransaction(this, tran, ref nn_transaction, ref nn_state);
			}

		void IOdbClass.Leave(Transaction tran, bool undo)
			{
			OdbClassHelper.LeaveTransaction(this, tran, undo, ref nn_transaction, ref nn_state);
			// The helper leaves the transaction first; the field copies are then rolled back or
			// taken as the new baseline.
			if (undo)
				nn_undo();
			else
				nn_committed();
			}

		protected virtual void nn_undo()
			{
			_fld__Application = _org__Application;
			_fld__Name = _org__Name;
			_fld__Value = _org__Value;
			}	//undo

		protected virtual void nn_committed()
			{
			_org__Application = _fld__Application;
			_org__Name = _fld__Name;
			_org__Value = _fld__Value;
			}	//committed

		/// <summary>
		/// A variable references no parent, so there are no foreign keys to return.
		/// </summary>
		ObKey IOdbClass.GetForeignKey(int index)
			{
			return null;
			}

		ObKey IOdbClass.GetForeignKey(Type keyType)
			{
			return null;
			}
		
		#endregion //DataProvider
		#region  Data Members Declaration
		private OdbObjectStates			nn_state;
		private OdbDataProvider			nn_provider;
		private ObDataCache				nn_cache;
		private Transaction				nn_transaction;
		/// <summary>
		/// Each _fld__ field is the value in use and its _org__ partner is the last loaded or
		/// committed one; nn_undo and nn_committed copy between them.
		/// </summary>
		private System.String			_fld__Application;
		private System.String			_org__Application;
		private System.String			_fld__Name;
		private System.String			_org__Name;
		private System.String			_fld__Value;
		private System.String			_org__Value;

		#endregion  Data Members Declaration

		#region  PrimaryKey Class
		/// <summary>
		/// ForumVariable::PrimaryKey
		/// </summary>
		public class PrimaryKey: ObKey
		{
			public PrimaryKey(OdbDataProvider _provider, System.String p__Application, System.String p__Name):base(_provider)
			{
				f__Application = p__Application;
				f__Name = p__Name;
			}

			public PrimaryKey(OdbDataProvider _provider, DBNull _null):base(_provider, _null)
			{
			}

			protected override bool KeysEqual(ObKey key)
			{
				// Strings compare with ==, so key matching is ordinal and case-sensitive. Equals
				// has already checked the key's type and that neither key is null, so the cast
				// does not fail here.
				return ( (((PrimaryKey)key).f__Application == this.f__Application) && (((PrimaryKey)key).f__Name == this.f__Name));
			}

			protected override int KeysHash()
			{
				// AddHash computes hash1 * 31 + hash2 unchecked, so the order of the parts changes
				// the hash.
				return ObKey.AddHash(f__Application.GetHashCode(), f__Name.GetHashCode());
			}

			public override object[] Keys()
			{
				object[] keys = new object[2];
				keys[0] = f__Application;
				keys[1] = f__Name;
				return keys;
			}

			private System.String	f__Application;
			private System.String	f__Name;
		}	//PrimaryKey
		#endregion //PrimaryKey Class

	}	//class
}	//namespace
