namespace Quest.Compare.General.SysInterfaces
{
    /// <summary>
    /// Block of offsets kept by an ICNSOffsetBlocks owner.
    /// </summary>
    public interface ICNSOffsetBlock : INamedObject
    {
        ICNSOffsetBlocks Owner { get; }

        ICNSOffsetBlock_States States { get; set; }

        string Label { get; set; }

        int GetStartOffset();

        int GetEndOffset();

        bool Equeal { get; }

        bool Modified { get; }

        bool Different { get; }

        ICNSOffsetBlock Parent { get; set; }
    }
}
