namespace Quest.Compare.General.Sys
{
    /// <summary>
    /// Switch of the library's assertions.
    /// </summary>
    public static class AssertConfig
    {
        public static bool SwitchOn = false;
    }
}
