namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Builds a text from blocks.
    /// </summary>
    public interface ITextBuilder
    {
    }
}
