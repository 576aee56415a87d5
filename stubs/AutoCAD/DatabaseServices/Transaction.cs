// Stand-in for AutoCAD's transactions: GetObject hands back the stored object; Abort (or Dispose without Commit)
// restores the objects opened for write and erases the ones created in the transaction.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Transaction : IDisposable
    {
        readonly TransactionManager manager;
        readonly Dictionary<DBObject, DBObject> snapshots = new Dictionary<DBObject, DBObject>();
        readonly List<DBObject> created = new List<DBObject>();
        readonly HashSet<DBObject> opened = new HashSet<DBObject>();
        bool ended;

        internal Transaction(TransactionManager manager) { this.manager = manager; }

        public TransactionManager TransactionManager => manager;

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);

        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (id.IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            // The forceOpenOnLockedLayer argument is dropped here, while in AutoCAD it lets an
            // entity on a locked layer be opened for write, which otherwise fails with
            // eOnLockedLayer.
            var obj = id.Database.Open(id, mode, openErased);
            opened.Add(obj);
            if (mode == OpenMode.ForWrite) Snapshot(obj);
            return obj;
        }

        internal void Snapshot(DBObject obj)
        {
            opened.Add(obj);
            if (!snapshots.ContainsKey(obj) && !created.Contains(obj)) snapshots[obj] = DrawingFile.Copy(obj);
        }

        /// <summary>Registers an object added to the database in this transaction, so that an abort removes it again.</summary>
        public virtual void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) { created.Add(obj); opened.Add(obj); }
            else created.Remove(obj);
        }

        public virtual void Commit()
        {
            if (ended) throw new InvalidOperationException("transaction has ended");
            var parent = manager.End(this);
            if (parent != null)
            {
                foreach (var s in snapshots) if (!parent.snapshots.ContainsKey(s.Key)) parent.snapshots[s.Key] = s.Value;
                parent.created.AddRange(created);
                parent.opened.UnionWith(opened);
            }
            else Close();
            ended = true;
        }

        public virtual void Abort()
        {
            if (ended) return;
            manager.End(this);
            foreach (var s in snapshots) DrawingFile.Restore(s.Key, s.Value);
            foreach (var obj in created) obj.erased = true;
            if (manager.TopTransaction == null) Close();
            ended = true;
        }

        void Close()
        {
            foreach (var obj in opened) if (obj.db != null) obj.writeEnabled = false;
        }

        public void Dispose()
        {
            if (!ended) Abort();
        }
    }

    /// <summary>A transaction that opens and closes objects directly; it behaves as a Transaction here.</summary>
    public class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(TransactionManager manager) : base(manager) { }
    }

    public class TransactionManager
    {
        readonly Database db;
        readonly List<Transaction> stack = new List<Transaction>();

        internal TransactionManager(Database db) { this.db = db; }

        public Transaction TopTransaction => stack.Count == 0 ? null : stack[stack.Count - 1];
        public int NumberOfActiveTransactions => stack.Count;

        public Transaction StartTransaction() => Push(new Transaction(this));
        public OpenCloseTransaction StartOpenCloseTransaction() => (OpenCloseTransaction)Push(new OpenCloseTransaction(this));

        Transaction Push(Transaction tr)
        {
            stack.Add(tr);
            return tr;
        }

        /// <summary>Takes the transaction (and any left open inside it) off the stack; returns the one around it.</summary>
        internal Transaction End(Transaction tr)
        {
            int i = stack.LastIndexOf(tr);
            if (i >= 0) stack.RemoveRange(i, stack.Count - i);
            return TopTransaction;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) => GetObject(id, mode, openErased);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            var top = TopTransaction;
            // AutoCAD throws eNoActiveTransactions here, not NotApplicable.
            if (top == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "no transaction is active");
            return top.GetObject(id, mode, openErased);
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            var top = TopTransaction;
            // As in GetObject, AutoCAD's error here is eNoActiveTransactions.
            if (top == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "no transaction is active");
            top.AddNewlyCreatedDBObject(obj, add);
        }
    }
}
