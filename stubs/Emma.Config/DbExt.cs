// Stand-in for the outside Emma.Config library: helpers for Oracle-style stored-procedure
// commands, callable as static methods and as extensions.
using System;
using System.Data;
using System.Data.Common;

namespace Emma.Config
{
    public static class DbExt
    {
        public static void BindByName(this IDbCommand cmd, bool bindByName = true)
        {
            var command = cmd as StandInCommand;
            if (command != null)
            {
                command.BindByName = bindByName;
            }
        }

        public static DbParameter AddParameter(this IDbCommand cmd, string name, ODT type, object value)
        {
            return Add(cmd, name, type, value ?? DBNull.Value, ParameterDirection.Input, 0);
        }

        public static DbParameter AddOutputParameter(this IDbCommand cmd, string name, ODT type = ODT.RefCursor, int size = 0)
        {
            return Add(cmd, name, type, null, ParameterDirection.Output, size);
        }

        public static string AsString(this DbParameter parameter)
        {
            var value = parameter.Value;
            return value == null || value is DBNull ? null : Convert.ToString(value);
        }

        public static decimal? AsDecimal(this DbParameter parameter)
        {
            var value = parameter.Value;
            return value == null || value is DBNull ? (decimal?)null : Convert.ToDecimal(value);
        }

        public static CommandEx CreateCommandEx(this IDbConnection connection)
        {
            return new CommandEx(connection.CreateCommand());
        }

        private static DbParameter Add(IDbCommand cmd, string name, ODT type, object value, ParameterDirection direction, int size)
        {
            var parameter = new StandInParameter
            {
                ParameterName = name,
                OracleType = type,
                Value = value,
                Direction = direction,
                Size = size
            };
            cmd.Parameters.Add(parameter);
            return parameter;
        }
    }

    /// <summary>
    /// A command that is disposed with its holder.
    /// </summary>
    public sealed class CommandEx : IDisposable
    {
        public CommandEx(IDbCommand cmd)
        {
            Cmd = cmd;
        }

        public IDbCommand Cmd { get; private set; }

        public void Dispose()
        {
            Cmd.Dispose();
        }
    }
}
