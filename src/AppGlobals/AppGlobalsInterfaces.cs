/*
 * Declares the contracts of a table store and its indexes. IController opens named contexts;
 * IContext selects, edits and commits rows, returned as an IItemCollection of IStateStore rows.
 * The internal ICommandContext, IHostContext and IViewModel describe tables that have columns and
 * attached indexes for looking rows up by key. The enums give select modes, PhaseKind's Equal,
 * Less and Greater, result codes and layer kinds.
 */
using System;
using System.Collections;
using System.IO;
using App.Caching;
using App.Collections;
using App.Data;

namespace AppGlobals
{
    //=========================================
    //				DELEGATES
    //=========================================
    public delegate void IndexAction(int index);
    public delegate bool IndexPredicate(int index);
    public delegate void VoidAction();
    /// <summary>
    /// ObjectHandler takes a target and a JobContext and returns an object; PairHandler receives
    /// two such handlers.
    /// </summary>
    public delegate object ObjectHandler(object target, JobContext context);
    public delegate void PairHandler(ObjectHandler first, ObjectHandler second);
    public delegate void ColorCallback(UnityEngine.Color color);
    /// <summary>
    /// The null default belongs to this delegate type and applies when an instance is invoked
    /// through it, whatever default the bound method declares.
    /// </summary>
    public delegate void OptionalCallback(object target = null);

    /// <summary>
    /// Returned by GetSchema on IContext and IHostContext; None is a third state beside Ok and
    /// Error.
    /// </summary>
    public enum ResultCode
    {
        Ok = 0,
        Error = 1,
        None = 2,
    }

    public enum ModeKind
    {
        Normal = 0,
        Inverted = 1,
    }

    /// <summary>
    /// Eight kinds numbered 0 to 7, with Blob, DateTime and String after the five drawing layers.
    /// </summary>
    public enum LayerKind
    {
        Background = 0,
        Ground = 1,
        Objects = 2,
        Effects = 3,
        Overlay = 4,
        Blob = 5,
        DateTime = 6,
        String = 7,
    }

    public enum PhaseKind
    {
        Equal = 0,
        Less = 1,
        Greater = 2,
    }

    //=========================================
    //				IController
    //=========================================
    public interface IController
    {
        /// <summary>
        /// Shares its lifecycle and its Name, Path and Version members with ICommandContext, but
        /// opens public IContext objects where that one opens internal IHostContext tables.
        /// </summary>
        IContext OpenContext(string name);
        string Name { get; }
        string Path { get; }
        int Version { get; }
        void Open();
        void Close();
    }

    //=========================================
    //				IContext
    //=========================================
    public interface IContext
    {
        /// <summary>
        /// The select methods take column names and object values and all return IItemCollection.
        /// ModeKind picks Normal or Inverted for Select, SelectBetween and SelectAll, and Select
        /// also takes a PhaseKind.
        /// </summary>
        void SetColumnValue(string column, object value);
        IItemCollection Select(string column, object value, ModeKind mode, PhaseKind phase);
        IItemCollection SelectBetween(string column, object from, object to, ModeKind mode);
        IItemCollection SelectRange(string column, object value, string secondColumn, object from, object to);
        IItemCollection SelectAll(string column, ModeKind mode);
        IItemCollection SelectByPair(string column, object value, string secondColumn, object secondValue);
        ArrayList GetColumns();
        int RowCount { get; }
        void Commit();
        int GetLastId();
        IStateStore FindFirst(string column, object value);
        void Rollback();
        bool IsModified { get; }
        ResultCode GetSchema();
    }

    /// <summary>
    /// Rows are reached by position as IStateStore; since the collection is IDisposable, it is
    /// meant to be disposed once it has been read.
    /// </summary>
    public interface IItemCollection : ICollection, IDisposable, IEnumerable
    {
        IStateStore this[int index] { get; }
    }

    //=========================================
    //				IViewModel
    //=========================================
    internal interface IViewModel
    {
        /// <summary>
        /// Key index over DataNode objects, with traversal, key lookup and row-id queries.
        /// </summary>
        void Open();
        void Close();
        void Flush();
        void Clear();
        DataNode GetRoot();
        DataNode GetFirst();
        DataNode GetLast();
        /// <summary>
        /// Traverse covers the span between two nodes, goes from a start node under a comparer, or
        /// visits everything.
        /// </summary>
        void Traverse(NodeVisitor visitor, DataNode from, DataNode to);
        void Traverse(NodeVisitor visitor, DataNode start, IComparer comparer);
        void Traverse(NodeVisitor visitor);
        DataNode GetNext(DataNode node);
        int Count { get; }
        int Depth { get; }
        int Find(object key, int start);
        void Insert(DataNode node, int position);
        void Rebuild();
        string Name { get; }
        string Path { get; }
        string Description { get; }
        void Validate();
        int Version { get; }
        IFieldHandler GetKeyHandler();
        IndexKey GetFirstKey();
        IndexKey GetSecondKey();
        IndexKey Lookup(IndexKey key);
        /// <summary>
        /// GetAll, GetRange and GetMatches write row ids into the IntArrayList passed in instead of
        /// returning a new list; AddRow and RemoveRow take one row's values keyed by column name
        /// together with its row id.
        /// </summary>
        void GetAll(IntArrayList rowIds);
        void GetRange(IntArrayList rowIds, IndexKey from, IndexKey to);
        void GetMatches(IntArrayList rowIds, IndexKey key, IComparer comparer);
        void AddRow(HashMap<string, object> values, int rowId);
        void RemoveRow(HashMap<string, object> values, int rowId);
    }

    //=========================================
    //				ICommandContext
    //=========================================
    internal interface ICommandContext
    {
        IHostContext OpenTable(string name, TableSchema schema);
        string Name { get; }
        string Path { get; }
        int Version { get; }
        void Open();
        void Close();
    }

    //=========================================
    //				IHostContext
    //=========================================
    internal interface IHostContext
    {
        /// <summary>
        /// Columns are SerialField objects, added one at a time and looked up by name; GetStore
        /// returns an ICommandContext.
        /// </summary>
        void AddColumn(SerialField field);
        SerialField GetColumn(string name);
        void AttachIndex(string name, IViewModel index);
        void RegisterIndex(string name, IViewModel index);
        ArrayList GetColumns();
        string GetName();
        ICommandContext GetStore();
        int GetVersion();
        ResultCode GetSchema();
    }

    //=========================================
    //				IStateStore
    //=========================================
    public interface IStateStore
    {
        /// <summary>
        /// Row accessor keyed by column name, with typed getters, a single object setter, and Save
        /// and Delete for the row.
        /// </summary>
        object GetValue(string name);
        void SetValue(string name, object value);
        string GetString(string name);
        int GetInt(string name);
        Stream GetBlob(string name);
        double GetDouble(string name);
        DateTime GetDate(string name);
        void Save();
        void Delete();
    }
}
