/*
 * An exception with no members beyond Exception's; the public constructors pass straight through
 * to Exception, and the protected one restores a serialized instance when it is read back.
 */
using System;

namespace LauncherCommon.Util
{
    [Serializable]
    public class Http401StatusException : Exception
    {
        public Http401StatusException()
        {
        }
        public Http401StatusException(string message)
            : base(message)
        {
        }
        public Http401StatusException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        protected Http401StatusException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
