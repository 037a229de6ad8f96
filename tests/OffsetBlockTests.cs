/*
 * Builds a collection of offset blocks, each added by its end offset. It checks how start offsets
 * follow from the previous block's end, how parents, states and labels are kept, and how lookups
 * by offset behave.
 */
using Quest.Compare.General.Sys;
using Quest.Compare.General.SysInterfaces;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 3: nested offset blocks.</summary>
    public class OffsetBlockTests
    {
        [Fact]
        public void BlocksReportTheirOffsetsNeighboursStatesAndLabels()
        {
            CNSOffsetBlocks cnsoffsetblocks = new CNSOffsetBlocks();
            ICNSOffsetBlock ioffsetblockA = cnsoffsetblocks.AddBlock(9, "a");
            ICNSOffsetBlock ioffsetblockB = cnsoffsetblocks.AddBlock(19, "b", ioffsetblockA);
            ICNSOffsetBlock ioffsetblockC = cnsoffsetblocks.AddBlock(29, "c",
                ICNSOffsetBlock_States.IsMoved | ICNSOffsetBlock_States.IsChanged, null, "label");

            // Each block starts one past the end of the block before it: A ends at 9, so B starts
            // at 10; B ends at 19, so C starts at 20.
            Assert.Equal(0, ioffsetblockA.GetStartOffset());
            Assert.Equal(9, ioffsetblockA.GetEndOffset());
            Assert.Equal(10, ioffsetblockB.GetStartOffset());
            Assert.Equal(20, ioffsetblockC.GetStartOffset());
            Assert.Same(ioffsetblockA, ioffsetblockB.Parent);
            // GetPreviousBlock takes an end offset: 19 is B's end and yields A, while 9 belongs to
            // the first block and 15 ends no block, so both give null.
            Assert.Same(ioffsetblockA, cnsoffsetblocks.GetPreviousBlock(19));
            Assert.Null(cnsoffsetblocks.GetPreviousBlock(9));
            Assert.Null(cnsoffsetblocks.GetPreviousBlock(15));
            // GetBlockOfOffset matches end offsets only, so 28, though inside C, gives null.
            Assert.Same(ioffsetblockC, cnsoffsetblocks.GetBlockOfOffset(29));
            Assert.Null(cnsoffsetblocks.GetBlockOfOffset(28));
            // A block with an end offset that is already held is refused with null.
            Assert.Null(cnsoffsetblocks.AddBlock(19, "duplicate"));

            Assert.Equal("label", ioffsetblockC.Label);
            // ToString gives the second constructor argument "c", not the label.
            Assert.Equal("c", ioffsetblockC.ToString());
            Assert.True(ioffsetblockC.Modified);
            Assert.True(ioffsetblockC.Different);
            Assert.False(ioffsetblockC.Equeal);
            Assert.False(ioffsetblockA.Modified);

            // A block outside any collection, or one from another collection, has start offset -1.
            Assert.Equal(-1, new CNSOffsetBlock(null, "alone").GetStartOffset());
            Assert.Equal(-1, cnsoffsetblocks.GetStartOffsetOfValue(new CNSOffsetBlocks().AddBlock(5, "other")));
        }
    }
}
