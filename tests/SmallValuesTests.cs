/*
 * Checks AssemblyParameter equality and hashing, name splitting in FullNamedObject, the DoNotUse
 * attribute's text and TextBuilder's blank delimiter.
 */
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 28: named objects and small values.</summary>
    public class SmallValuesTests
    {
        [Fact]
        public void AssemblyParameterEqualityNamesAttributeAndText()
        {
            System.Reflection.Assembly assembly = typeof(AssemblyParameter).Assembly;
            AssemblyParameter assemblyparameter = new AssemblyParameter(2, assembly, "tag");
            // Equality looks at the number and the assembly but not the text, so differing tags
            // still compare equal while a different number does not.
            Assert.True(assemblyparameter == new AssemblyParameter(2, assembly, "other tag"));
            Assert.True(assemblyparameter != new AssemblyParameter(3, assembly, "tag"));
            Assert.False(assemblyparameter.Equals("not a parameter"));
            // Comparing with null through the operator gives false rather than throwing.
            Assert.False(assemblyparameter == null);
            Assert.Equal(assemblyparameter.GetHashCode(), new AssemblyParameter(2, assembly, null).GetHashCode());
            Assert.Equal(194, new AssemblyParameter(2, null, null).GetHashCode());

            FullNamedObject fullnamedobject = new FullNamedObject("x", "full.x");
            Assert.Equal("x", fullnamedobject.Name);
            Assert.Equal("full.x", fullnamedobject.FullName);
            // The single-name constructor keeps the part after the last dot, and a name without
            // dots stays whole.
            Assert.Equal("twig", new FullNamedObject("root.branch.twig").Name);
            Assert.Equal("root", new FullNamedObject("root").Name);

            Assert.Equal("why", new DoNotUseAttribute("why").Value);
            // The parameterless attribute gives an empty string, not null.
            Assert.Equal(string.Empty, new DoNotUseAttribute().Value);

            TextBuilder textbuilder = new TextBuilder(4);
            textbuilder.Append("ab");
            // The blank delimiter puts one space between the parts, giving "ab cd".
            textbuilder.Append(textbuilder.Delimiter_Blank);
            textbuilder.Append("cd");
            Assert.Equal("ab cd", textbuilder.ToString());
        }
    }
}
