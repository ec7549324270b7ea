/*
 * Derives straight from Exception, not from QueryException, so a catch of QueryException, like the
 * one in the example program, does not catch this type.
 */
using System;

namespace SteamQuery
{
    [Serializable]
    public class ServerInfoException : Exception
    {
        public ServerInfoException()
        {
        }
        public ServerInfoException(string message)
            : base(message)
        {
        }
        public ServerInfoException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        protected ServerInfoException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
