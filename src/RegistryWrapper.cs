namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Trace switch and output of the registry classes.
    /// </summary>
    public static class RegistryWrapper
    {
        /// <summary>
        /// When true the registry classes trace each step; errors are traced always.
        /// </summary>
        public static bool TraceEnabled = false;

        public static void Trace(string sMessage)
        {
            System.Diagnostics.Trace.WriteLine(sMessage, "Registry");
        }
    }
}
