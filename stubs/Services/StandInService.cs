// Stand-in for the servers behind the remote-service clients (the part all stand-in services share):
// it answers each operation, by name, from what the caller (a test, the example) put in, and records
// every call a client sent. It knows no data of its own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace StandIns.Services
{
    /// <summary>One call a client sent: the operation's name and its arguments as the service received them.</summary>
    public class Call
    {
        public Call(string operation, object[] args)
        {
            Operation = operation;
            Args = args;
        }

        public string Operation { get; private set; }
        public object[] Args { get; private set; }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public abstract class StandInService
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, List<object>> _answers = new Dictionary<string, List<object>>();
        private readonly List<Call> _sent = new List<Call>();

        /// <summary>
        /// Queues one answer for the operation: calls take the answers in turn and the last one repeats.
        /// An exception as the answer makes the call fail with it (as a fault).
        /// </summary>
        public StandInService Answer(string operation, object result)
        {
            lock (_lock)
            {
                List<object> queue;
                if (!_answers.TryGetValue(operation, out queue))
                {
                    _answers[operation] = queue = new List<object>();
                }
                queue.Add(result);
            }
            return this;
        }

        public IList<Call> Sent
        {
            get { lock (_lock) { return _sent.ToList(); } }
        }

        public IList<Call> SentTo(string operation)
        {
            return Sent.Where(c => c.Operation == operation).ToList();
        }

        /// <summary>Forgets every answer put in and every call received.</summary>
        public void Reset()
        {
            lock (_lock)
            {
                _answers.Clear();
                _sent.Clear();
            }
        }

        /// <summary>Records a call of an operation that returns nothing (it fails only when an exception was put in).</summary>
        protected void Take(string operation, params object[] args)
        {
            var answer = Next(operation, args);
            if (answer is Exception)
            {
                throw AsFault((Exception)answer);
            }
        }

        /// <summary>Records a call and answers it; a call nobody answered fails, naming the operation.</summary>
        protected T Reply<T>(string operation, params object[] args)
        {
            object answer;
            lock (_lock)
            {
                if (!_answers.ContainsKey(operation))
                {
                    _sent.Add(new Call(operation, args));
                    throw new FaultException("No answer was put in for " + GetType().Name + "." + operation + ".");
                }
                answer = Next(operation, args);
            }
            if (answer is Exception)
            {
                throw AsFault((Exception)answer);
            }
            if (answer != null && !(answer is T))
            {
                throw new FaultException("The answer put in for " + operation + " is a " + answer.GetType().Name + ", not a " + typeof(T).Name + ".");
            }
            return (T)answer;
        }

        private object Next(string operation, object[] args)
        {
            lock (_lock)
            {
                _sent.Add(new Call(operation, args));
                List<object> queue;
                if (!_answers.TryGetValue(operation, out queue))
                {
                    return null;
                }
                var answer = queue[0];
                if (queue.Count > 1)
                {
                    queue.RemoveAt(0);
                }
                return answer;
            }
        }

        private static Exception AsFault(Exception e)
        {
            return e as FaultException ?? new FaultException(e.Message);
        }
    }
}
