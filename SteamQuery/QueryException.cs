/*
 * The error the example program catches around Query's GetInfo and GetPlayers calls, printing its
 * message and exiting with 1; every constructor passes through to Exception.
 */
using System;

namespace SteamQuery
{
    [Serializable]
    public class QueryException : Exception
    {
        public QueryException()
        {
        }
        public QueryException(string message)
            : base(message)
        {
        }
        public QueryException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        protected QueryException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
