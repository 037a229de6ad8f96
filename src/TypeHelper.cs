namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Shared type constants.
    /// </summary>
    public static class TypeHelper
    {
        /// <summary>
        /// One object that marks "nothing" where a reference is compared by identity.
        /// </summary>
        public static readonly object EmptyObject = new object();

        /// <summary>
        /// Sizes of value types in bytes.
        /// </summary>
        public static class TypeSizeof
        {
            public const int Int32Size = sizeof(int);
        }
    }
}
