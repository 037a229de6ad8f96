using System;
using System.Runtime.Serialization;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Error of the registry classes.
    /// </summary>
    [Serializable]
    public class RegHelperException : Exception
    {
        public RegHelperException(string sMessage) : base(sMessage)
        {
        }

        public RegHelperException(string sMessage, Exception excInner) : base(sMessage, excInner)
        {
        }

        protected RegHelperException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
