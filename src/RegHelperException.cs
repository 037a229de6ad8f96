/*
 * Exception that only passes a message, and optionally a causing exception, to the base Exception
 * constructors.
 */
using System;

namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Error of the registry classes.
    /// </summary>
    public class RegHelperException : Exception
    {
        /// <summary>
        /// InnerException stays null here.
        /// </summary>
        public RegHelperException(string sMessage) : base(sMessage)
        {
        }

        /// <summary>
        /// Keeps the cause reachable through InnerException.
        /// </summary>
        public RegHelperException(string sMessage, Exception excInner) : base(sMessage, excInner)
        {
        }
    }
}
