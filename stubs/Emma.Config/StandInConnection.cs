// Stand-in for the outside Emma.Config library's Oracle connections, commands and parameters: the ADO.NET
// objects behind Database.Instance.ReadConnection/WriteConnection. A command is answered by the stand-in
// Database (see Database.cs); a connection must be open to execute and enlists in no transaction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Emma.Config
{
    public sealed class StandInConnection : DbConnection
    {
        private ConnectionState _state = ConnectionState.Closed;

        public override string ConnectionString { get; set; } = "";
        public override string Database { get { return "standin"; } }
        public override string DataSource { get { return "standin"; } }
        public override string ServerVersion { get { return "0"; } }
        public override ConnectionState State { get { return _state; } }

        public override void Open()
        {
            if (_state == ConnectionState.Open)
            {
                throw new InvalidOperationException("The connection is already open.");
            }
            _state = ConnectionState.Open;
        }

        public override void Close()
        {
            _state = ConnectionState.Closed;
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This stub throws here, unlike an ODP.NET OracleConnection, which starts a local
        /// transaction.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException("The stand-in database has no local transactions; use TransactionScope.");
        }

        protected override DbCommand CreateDbCommand()
        {
            return new StandInCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }
    }

    public class StandInCommand : DbCommand
    {
        private readonly StandInParameterCollection _parameters = new StandInParameterCollection();

        public bool BindByName { get; set; }
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return _parameters; } }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new StandInParameter();
        }

        public override int ExecuteNonQuery()
        {
            Run();
            return -1;
        }

        public override object ExecuteScalar()
        {
            var table = Run()[0];
            return table.Rows.Count > 0 && table.Columns.Count > 0 ? table.Rows[0][0] : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return new DataTableReader(Run());
        }

        private DataTable[] Run()
        {
            if (Connection == null || Connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("The command's connection is not open.");
            }
            return Emma.Config.Database.Instance.Run(this);
        }
    }

    public sealed class StandInParameter : DbParameter
    {
        public ODT OracleType { get; set; }
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override string SourceColumn { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override int Size { get; set; }

        internal bool IsCursor
        {
            get
            {
                switch (OracleType)
                {
                    case ODT.RefCursor: case ODT.REFCURSOR: case ODT.refcursor: case ODT.REF_CURSOR: case ODT.Cursor: case ODT.CURSOR:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public override void ResetDbType()
        {
        }
    }

    /// <summary>A command's parameters, found by name regardless of letter case as Oracle does.</summary>
    public sealed class StandInParameterCollection : DbParameterCollection
    {
        private readonly List<StandInParameter> _items = new List<StandInParameter>();

        public override int Count { get { return _items.Count; } }
        public override object SyncRoot { get { return _items; } }

        public override int Add(object value)
        {
            _items.Add((StandInParameter)value);
            return _items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (var value in values)
            {
                Add(value);
            }
        }

        public override void Clear() { _items.Clear(); }
        public override bool Contains(object value) { return _items.Contains(value as StandInParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)_items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        public override int IndexOf(object value) { return _items.IndexOf(value as StandInParameter); }
        public override void Insert(int index, object value) { _items.Insert(index, (StandInParameter)value); }
        public override void Remove(object value) { _items.Remove(value as StandInParameter); }
        public override void RemoveAt(int index) { _items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { _items.RemoveAt(Find(parameterName)); }

        public override int IndexOf(string parameterName)
        {
            return _items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }

        protected override DbParameter GetParameter(int index) { return _items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return _items[Find(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { _items[index] = (StandInParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { _items[Find(parameterName)] = (StandInParameter)value; }

        private int Find(string parameterName)
        {
            var index = IndexOf(parameterName);
            if (index < 0)
            {
                throw new IndexOutOfRangeException("No parameter '" + parameterName + "'.");
            }
            return index;
        }
    }
}
