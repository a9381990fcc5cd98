// Stand-in for the outside Emma.Config library: the exception a DAO throws when the database
// reports a failure.
using System;

namespace Emma.Config
{
    public class DAOException : Exception
    {
        public DAOException(string message) : base(message)
        {
        }
    }
}
