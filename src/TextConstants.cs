namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Shared text constants.
    /// </summary>
    public static class TextConstants
    {
        public const string TextDelimiter_Blank = " ";
    }
}
