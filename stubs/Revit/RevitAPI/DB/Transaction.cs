// Stand-in for Revit's transactions: a transaction records the document as it was (its text form) and RollBack
// restores it; committing the outermost transaction runs the registered updaters on the changes it made and raises
// DocumentChanged. Sub-transactions and transaction groups nest the same way.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Transaction : IDisposable
    {
        readonly Document document;
        List<string> before;
        TransactionStatus status = TransactionStatus.Uninitialized;
        FailureHandlingOptions failureOptions = new FailureHandlingOptions();

        public Transaction(Document document) : this(document, "") { }
        public Transaction(Document document, string name) { this.document = document; Name = name; }
        internal Transaction(Document document, string name, bool sub) : this(document, name) { IsSub = sub; }
        internal bool IsSub { get; }

        string Name { get; set; }
        public string GetName() => Name;
        public void SetName(string name) => Name = name;
        public bool IsValidObject => document != null;
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status == TransactionStatus.Started;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;
        public FailureHandlingOptions GetFailureHandlingOptions() => failureOptions;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => failureOptions = options;

        public TransactionStatus Start(string name) { Name = name; return Start(); }
        public virtual TransactionStatus Start()
        {
            if (status == TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has already been started.");
            if (!IsSub && document.open.Any(t => !t.IsSub)) throw new Exceptions.InvalidOperationException("Another transaction is already open in the document.");
            if (IsSub && document.open.Count == 0) throw new Exceptions.InvalidOperationException("A sub-transaction can only be started inside a transaction.");
            before = DocumentFile.Lines(document);
            document.open.Add(this);
            return status = TransactionStatus.Started;
        }

        /// <summary>
        /// Commit in this stub runs no failure processing, so a preprocessor set through the
        /// failure handling options is never called, unlike Revit.
        /// </summary>
        public virtual TransactionStatus Commit()
        {
            Check();
            if (!IsSub)
            {
                UpdaterRegistry.Run(document);
                var args = new Events.DocumentChangedEventArgs(document, document.added.ToList(), document.modified.ToList(), document.deleted.ToList(), Name);
                document.open.Remove(this);
                document.ClearChanges();
                document.Application.RaiseDocumentChanged(args);
            }
            else document.open.Remove(this);
            return status = TransactionStatus.Committed;
        }

        public virtual TransactionStatus RollBack()
        {
            Check();
            document.open.Remove(this);
            DocumentFile.Restore(document, before);
            if (!IsSub) document.ClearChanges();
            return status = TransactionStatus.RolledBack;
        }

        void Check()
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            if (document.open.LastOrDefault() != this) throw new Exceptions.InvalidOperationException("A sub-transaction of this transaction is still open.");
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public class SubTransaction : IDisposable
    {
        readonly Transaction inner;
        public SubTransaction(Document document) { inner = new Transaction(document, "", true); }
        public TransactionStatus Start() => inner.Start();
        public TransactionStatus Commit() => inner.Commit();
        public TransactionStatus RollBack() => inner.RollBack();
        public TransactionStatus GetStatus() => inner.GetStatus();
        public bool HasStarted() => inner.HasStarted();
        public bool HasEnded() => inner.HasEnded();
        public bool IsValidObject => inner.IsValidObject;
        public void Dispose() => inner.Dispose();
    }

    /// <summary>A group of transactions: RollBack undoes every transaction committed inside it; Assimilate and Commit keep them.</summary>
    public class TransactionGroup : IDisposable
    {
        readonly Document document;
        List<string> before;
        TransactionStatus status = TransactionStatus.Uninitialized;
        public TransactionGroup(Document document) : this(document, "") { }
        /// <summary>
        /// The name is dropped in this stub, while Revit's TransactionGroup keeps it for GetName.
        /// </summary>
        public TransactionGroup(Document document, string name) { this.document = document; }
        public TransactionStatus Start() { before = DocumentFile.Lines(document); return status = TransactionStatus.Started; }
        public TransactionStatus Start(string name) => Start();
        public TransactionStatus Commit() => status = TransactionStatus.Committed;
        /// <summary>
        /// Assimilate only marks the group committed here, exactly like Commit, whereas Revit
        /// merges the group's transactions into a single undo step.
        /// </summary>
        public TransactionStatus Assimilate() => status = TransactionStatus.Committed;
        public TransactionStatus RollBack()
        {
            DocumentFile.Restore(document, before);
            return status = TransactionStatus.RolledBack;
        }
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status == TransactionStatus.Started;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;
        public bool IsValidObject => document != null;
        public void Dispose() { if (status == TransactionStatus.Started) RollBack(); }
    }

    public class FailureHandlingOptions
    {
        public IFailuresPreprocessor GetFailuresPreprocessor() => preprocessor;
        IFailuresPreprocessor preprocessor;
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor p) { preprocessor = p; return this; }
        /// <summary>
        /// Both setters ignore their argument in this stub, while Revit stores the flag in the
        /// options.
        /// </summary>
        public FailureHandlingOptions SetClearAfterRollback(bool clear) => this;
        public FailureHandlingOptions SetForcedModalHandling(bool modal) => this;
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailuresAccessor
    {
        internal FailuresAccessor() { }
        /// <summary>
        /// Always empty in this stub, whereas Revit lists the failures posted during the
        /// transaction.
        /// </summary>
        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>();
        public void DeleteWarning(FailureMessageAccessor message) { }
        public void DeleteAllWarnings() { }
        public FailureSeverity GetSeverity() => FailureSeverity.None;
    }

    public class FailureMessageAccessor
    {
        internal FailureMessageAccessor() { }
        public FailureSeverity GetSeverity() => FailureSeverity.Warning;
        public string GetDescriptionText() => "";
    }
}
