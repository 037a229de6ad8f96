namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Builds a text from blocks.
    /// </summary>
    public interface ITextBuilder
    {
        void Append(string sBlock);

        string Delimiter_Blank { get; set; }
    }
}
