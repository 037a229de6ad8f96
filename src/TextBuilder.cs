/*
 * Builds up text in a StringBuilder behind the ITextBuilder interface, with a blank-delimiter
 * string that starts out as the value from TextConstants and can be replaced.
 */
namespace Quest.Compare.General.Sys {
    using System.Diagnostics;
    using System.Text;
    using Quest.Compare.General.SysInterfaces;

    public class TextBuilder : ITextBuilder {
        private string _sDelimiter_Blank = TextConstants.TextDelimiter_Blank;
        private StringBuilder _sbText;
        /// <summary>
        /// Capacity given to the builder made by the parameterless constructor; it grows beyond
        /// this as text is appended.
        /// </summary>
        public static readonly int InitialCapacityDefault = 128;

        public TextBuilder() : this(new StringBuilder(InitialCapacityDefault)) {
        }

        public TextBuilder(int nInitCapacity) : this(new StringBuilder(nInitCapacity)) {
        }

        /// <summary>
        /// The builder is kept by reference, not copied, so text that other code appends to it also
        /// shows up here.
        /// </summary>
        public TextBuilder(StringBuilder sb) {
            this._sbText = sb;
        }

        public void Append(string sBlock) {
            this._sbText.Append(sBlock);
        }

        public override string ToString() {
            return this._sbText.ToString();
        }

        public string Delimiter_Blank {
            [DebuggerStepThrough]
            get {
                return this._sDelimiter_Blank;
            }
            [DebuggerStepThrough]
            set {
                this._sDelimiter_Blank = value;
            }
        }
    }
}
