// Stand-in for the outside Emma.Config library's Oracle database (Database.Instance and its connections).
// It knows no procedure and holds no rows of its own: it answers a command by its CommandText (a stored
// procedure's name such as "pkg_state.sp_get_states", or the SQL text of a CommandType.Text command),
// matched exactly but for letter case, from what the caller (a test, the example) put in beforehand:
//   Database.Instance.Answer("pkg_x.sp_y", table1, table2).WithOutput("p_db_result", 0);
// - The tables answer the command's ref-cursor output parameters (ODT RefCursor/Cursor spellings) in the
//   order the command added them: ExecuteReader reads the first, NextResult moves to the next. Cursors the
//   answer gives no table for are empty; more tables than cursors is an error (a Text command gets them all).
// - WithOutput sets the value of the output parameter of that name after each execution; outputs it does
//   not name come back as DBNull. Naming an output the command does not bind is an error.
// - Each Answer call queues one answer for the name; each execution takes the next, and the last one
//   left repeats for every later execution.
// - A command that nobody answered throws InvalidOperationException naming it.
// Every executed command is recorded (Sent, SentTo) with a snapshot of its parameters' names, ODT types,
// directions and values as they were when it ran. Reset() forgets answers and records.
// TransactionScope works around it: connections do not enlist.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Emma.Config
{
    public sealed class Database
    {
        private static readonly Database _instance = new Database();
        private readonly object _lock = new object();
        private readonly Dictionary<string, List<Answer>> _answers = new Dictionary<string, List<Answer>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<SentCommand> _sent = new List<SentCommand>();

        public static Database Instance
        {
            get { return _instance; }
        }

        public IDbConnection ReadConnection
        {
            get { return new StandInConnection(); }
        }

        public IDbConnection WriteConnection
        {
            get { return new StandInConnection(); }
        }

        /// <summary>Queues an answer for the procedure (or SQL text): its cursors' tables in order.</summary>
        public Answer Answer(string procedure, params DataTable[] cursors)
        {
            var answer = new Answer(cursors);
            lock (_lock)
            {
                List<Answer> queue;
                if (!_answers.TryGetValue(procedure.Trim(), out queue))
                {
                    _answers[procedure.Trim()] = queue = new List<Answer>();
                }
                queue.Add(answer);
            }
            return answer;
        }

        /// <summary>Every command run since the last Reset, in order.</summary>
        public List<SentCommand> Sent
        {
            get { lock (_lock) { return _sent.ToList(); } }
        }

        /// <summary>The commands run with this procedure name (or SQL text), in order.</summary>
        public List<SentCommand> SentTo(string procedure)
        {
            return Sent.Where(c => string.Equals(c.Text, procedure.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
        }

        public void Reset()
        {
            lock (_lock)
            {
                _answers.Clear();
                _sent.Clear();
            }
        }

        /// <summary>A table with the given comma-separated columns (values of any type) and rows; null is DBNull.</summary>
        public static DataTable Table(string columns, params object[][] rows)
        {
            var table = new DataTable();
            foreach (var column in columns.Split(','))
            {
                table.Columns.Add(column.Trim(), typeof(object));
            }
            foreach (var row in rows)
            {
                table.Rows.Add(row.Select(v => v ?? DBNull.Value).ToArray());
            }
            return table;
        }

        // Records the command, then sets its outputs from the next answer and returns the cursors' tables.
        internal DataTable[] Run(StandInCommand command)
        {
            var text = (command.CommandText ?? "").Trim();
            Answer answer;
            lock (_lock)
            {
                _sent.Add(new SentCommand(text, command.CommandType, command.Parameters.Cast<StandInParameter>()));
                List<Answer> queue;
                if (!_answers.TryGetValue(text, out queue))
                {
                    throw new InvalidOperationException("Stand-in database: nobody answered '" + text + "'.");
                }
                answer = queue[0];
                if (queue.Count > 1)
                {
                    queue.RemoveAt(0);
                }
            }

            var outputs = command.Parameters.Cast<StandInParameter>().Where(p => p.Direction != ParameterDirection.Input).ToList();
            var unbound = answer.Outputs.Keys.FirstOrDefault(n => !outputs.Any(p => string.Equals(p.ParameterName, n, StringComparison.OrdinalIgnoreCase)));
            if (unbound != null)
            {
                throw new InvalidOperationException("Stand-in database: the answer for '" + text + "' gives output '" + unbound + "', which the command does not bind.");
            }
            var cursors = outputs.Where(p => p.IsCursor).ToList();
            if (command.CommandType == CommandType.StoredProcedure && answer.Cursors.Length > cursors.Count)
            {
                throw new InvalidOperationException("Stand-in database: the answer for '" + text + "' gives " + answer.Cursors.Length + " tables for " + cursors.Count + " cursor outputs.");
            }
            foreach (var p in outputs)
            {
                object value;
                p.Value = answer.Outputs.TryGetValue(p.ParameterName, out value) ? value ?? DBNull.Value : DBNull.Value;
            }
            var tables = answer.Cursors.ToList();
            while (tables.Count < Math.Max(1, cursors.Count))
            {
                tables.Add(new DataTable());
            }
            return tables.ToArray();
        }
    }

    /// <summary>What the stand-in database gives back for one execution of a procedure.</summary>
    public sealed class Answer
    {
        internal Answer(DataTable[] cursors)
        {
            Cursors = cursors ?? new DataTable[0];
        }

        internal DataTable[] Cursors { get; private set; }

        internal Dictionary<string, object> Outputs { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Sets the value the named output parameter gets (e.g. p_db_result).</summary>
        public Answer WithOutput(string name, object value)
        {
            Outputs[name] = value;
            return this;
        }
    }

    /// <summary>A command as the stand-in database ran it.</summary>
    public sealed class SentCommand
    {
        internal SentCommand(string text, CommandType type, IEnumerable<StandInParameter> parameters)
        {
            Text = text;
            Type = type;
            Parameters = parameters.Select(p => new SentParameter(p.ParameterName, p.OracleType, p.Direction, p.Value)).ToList();
        }

        public string Text { get; private set; }
        public CommandType Type { get; private set; }
        public List<SentParameter> Parameters { get; private set; }

        /// <summary>The value the named parameter had when the command ran.</summary>
        public object this[string name]
        {
            get
            {
                var p = Parameters.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                if (p == null)
                {
                    throw new KeyNotFoundException("'" + Text + "' was sent without parameter '" + name + "'.");
                }
                return p.Value;
            }
        }
    }

    public sealed class SentParameter
    {
        internal SentParameter(string name, ODT type, ParameterDirection direction, object value)
        {
            Name = name;
            Type = type;
            Direction = direction;
            Value = value;
        }

        public string Name { get; private set; }
        public ODT Type { get; private set; }
        public ParameterDirection Direction { get; private set; }
        public object Value { get; private set; }
    }
}
