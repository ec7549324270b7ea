/*
 * Thrown by SteamWorkshop.GetModPath when Steam gives no install info for an item; the protected
 * constructor rebuilds an instance from serialized data, as the Serializable attribute needs.
 */
using System;

namespace LauncherCommon.Steam
{
    [Serializable]
    public class SteamWorkshopException : Exception
    {
        public SteamWorkshopException()
        {
        }
        public SteamWorkshopException(string message)
            : base(message)
        {
        }
        public SteamWorkshopException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        protected SteamWorkshopException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
