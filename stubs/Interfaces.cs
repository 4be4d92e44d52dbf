// Stand-in for the outside object-relational mapper's interfaces of a persistent object,
// written from their callers in src/. It is not the mapper itself: see README.md.
using System;

namespace Nolics.ORMapper.Base
{
    public interface IOdbView
    {
        OdbDataProvider Provider { get; }
        ObDataCache Cache { get; }
        IOdbView LoadDSData(OdbSerializationLoad serInfo);
        void LoadedDSData(GroupLoader loader);
        void SaveDSData(OdbSerializationSave serInfo);
        void Attach(OdbDataProvider provider, ObDataCache cache);
    }

    public interface IOdbClass : IOdbView
    {
        OdbObjectStates CurrentState { get; }
        Transaction CurrentTransaction { get; }
        ObKey GetPrimaryKey();
        ObKey GetForeignKey(int index);
        ObKey GetForeignKey(Type keyType);
        void Create(Transaction tran, OdbDataProvider provider, ObDataCache cache);
        void Delete();
        void Undelete();
        void BeginCommit();
        void Join(Transaction tran);
        void Leave(Transaction tran, bool undo);
    }

    /// <summary>Raised when a transaction deletes the object, before it is marked deleted.</summary>
    public interface IOdbEventDelete
    {
        void DeleteObject();
    }

    /// <summary>Raised when a transaction begins to commit the object.</summary>
    public interface IOdbEventVerify
    {
        void VerifyObject();
    }
}
