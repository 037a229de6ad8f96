using Quest.Compare.General.SysInterfaces;

namespace  Quest.Compare.General.Sys
{
    /// <summary>
    /// Class to define a block of offsets in a File or Mem-mapped File.
    /// May define an internal tree structure with siblings and children as the file structure requires.
    /// May use the specified offsets or not depending on the context.
    /// </summary>
    public class CNSOffsetBlock : NamedObject,
                                ICNSOffsetBlock
    {
        /// <summary>
        /// Constructor to support allocated but empty objects
        /// </summary>
        /// <param name="ioffsetblocksOwner"></param>
        /// <param name="sName"></param>
        public CNSOffsetBlock(ICNSOffsetBlocks ioffsetblocksOwner, string sName) :
                            this(ioffsetblocksOwner, sName, ICNSOffsetBlock_States.None, null)
        {
        }
        /// <summary>
        /// The shorter constructors chain down to the five-argument one. They default to no states,
        /// no parent and an empty label.
        /// </summary>
        public CNSOffsetBlock(ICNSOffsetBlocks ioffsetblocksOwner, 
                              string sName,
                              ICNSOffsetBlock_States ioffsetblocks_States,
                              ICNSOffsetBlock ioffsetblockParent)
            : this(ioffsetblocksOwner, sName, ioffsetblocks_States, ioffsetblockParent ,
                    string.Empty)
        {
        }

        private ICNSOffsetBlocks m_ioffsetblocksOwner = null;

        private ICNSOffsetBlock m_ioffsetblockParent = null;

        private ICNSOffsetBlock_States m_ioffsetblock_States = ICNSOffsetBlock_States.None;

        // An additional comment string for the purposes of example in a GUI
        string m_sLabel = string.Empty;

        public CNSOffsetBlock(ICNSOffsetBlocks ioffsetblocksOwner, 
                              string sName,
                              ICNSOffsetBlock_States ioffsetblocks_States,
                              ICNSOffsetBlock ioffsetblockParent, string sLabel) :
            base(sName)
        {
            m_ioffsetblocksOwner = ioffsetblocksOwner;
            // States is set through the virtual property, so an override in a subclass runs here
            // before that subclass's constructor body.
            States = ioffsetblocks_States;
            m_ioffsetblockParent = ioffsetblockParent;
            // The label is just an example of an additional piece of text 
            // that a GUI may need to display
            m_sLabel = sLabel;
        }

        #region ICNSOffsetBlock Members

        public virtual ICNSOffsetBlocks Owner
        {
            get
            {
                return m_ioffsetblocksOwner;
            }
        }

        public virtual ICNSOffsetBlock_States States
        {
            get
            {
                return m_ioffsetblock_States;
            }
            set
            {
                m_ioffsetblock_States = value;
            }
        }

        public virtual string Label
        {
            get
            {
                return m_sLabel;
            }
            set
            {
                m_sLabel = value;
            }
        }
        /// <summary>
        /// Offsets are not stored in the block; the owning collection computes them. Without an
        /// owner, both start and end are -1.
        /// </summary>
        public virtual int GetStartOffset()
        {
            if (Owner == null)
                return -1;

            return Owner.GetStartOffsetOfValue(this);
        }
        public virtual int GetEndOffset()
        {
            if (Owner == null)
                return -1;

            return Owner.GetEndOffsetOfValue(this);
        }

        /// <summary>
        /// States is treated as bit flags and each flag is tested on its own, so Equeal, Modified
        /// and Different can be true together.
        /// </summary>
        public virtual bool Equeal
        {
            get
            {
                return !((States & 
                            ICNSOffsetBlock_States.IsEqual) ==
                            ICNSOffsetBlock_States.None);
            }
        }
        /// <summary>
        /// Modified reports the IsMoved flag; changed content is reported by Different instead.
        /// </summary>
        public virtual bool Modified
        {
            get
            {
                return !((States &
                            ICNSOffsetBlock_States.IsMoved ) ==
                            ICNSOffsetBlock_States.None);
            }
        }
        public virtual bool Different
        {
            get
            {
                return !((States &
                            ICNSOffsetBlock_States.IsChanged) ==
                            ICNSOffsetBlock_States.None);
            }
        }
        /// <summary>
        /// Parent is set separately from Owner, and the two are not linked here.
        /// </summary>
        public virtual ICNSOffsetBlock Parent
        {
            get
            {
                return m_ioffsetblockParent;
            }
            set
            {
                m_ioffsetblockParent = value;
            }
        }

        #endregion

        /// <summary>
        /// Only Name is shown; Label is not part of the text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
