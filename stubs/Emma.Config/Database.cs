// Stand-in for the outside Emma.Config library's Oracle database. (Skeleton: the stand-in database
// that answers stored procedures is being written.)
using System;
using System.Data;
using System.Data.Common;

namespace Emma.Config
{
    public sealed class Database
    {
        private static readonly Database _instance = new Database();

        public static Database Instance
        {
            get { return _instance; }
        }

        public IDbConnection ReadConnection
        {
            get { throw new NotImplementedException(); }
        }

        public IDbConnection WriteConnection
        {
            get { throw new NotImplementedException(); }
        }
    }

    public abstract class StandInCommand : DbCommand
    {
        public bool BindByName { get; set; }
    }

    public sealed class StandInParameter : DbParameter
    {
        public ODT OracleType { get; set; }
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override string SourceColumn { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override int Size { get; set; }

        public override void ResetDbType()
        {
        }
    }
}
