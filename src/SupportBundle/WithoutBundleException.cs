namespace Quest.Compare.General.Sys.SupportBundle
{
    using System;

    /// <summary>
    /// Exception that carries a message and an inner exception; only the constructor that takes
    /// both is available.
    /// </summary>
    public class WithoutBundleException
        : Exception
    {
        /// <summary>
        /// Standard constructor with inner exception initialization.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">Inner exception.</param>
        public WithoutBundleException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
