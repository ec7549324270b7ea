/*
 * A plain internal exception type that carries only a message and an optional inner exception, and
 * adds no state of its own.
 */
using System;

namespace LauncherCommon.Downloader
{
    [Serializable]
    internal class DownloadException : Exception
    {
        public DownloadException()
        {
        }
        public DownloadException(string message)
            : base(message)
        {
        }
        public DownloadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Rebuilds the exception from serialized data, which [Serializable] exception types need
        /// to be deserialized.
        /// </summary>
        protected DownloadException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
