/*
 * Reads strings, icons and images from a resource set embedded in the test assembly, including
 * formatted strings and the text returned for a missing name.
 */
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 23: read resources of an assembly.</summary>
    public class ResourceHelperTests
    {
        [Fact]
        public void StringsPlaceholdersIconsAndImages()
        {
            // The second argument is the name of the embedded resource set within the test
            // assembly.
            ResourceHelper resourcehelper = new ResourceHelper(typeof(ResourceHelperTests).Assembly, "TestResources.resources");

            // Lookup ignores case: "greeting" finds the Greeting text, and its {0} and {1} are
            // filled with "you" and 2.
            Assert.Equal("Hello you, 2", resourcehelper.GetResString("greeting", "you", 2));
            // Without arguments, or with arguments the text cannot take, it stays unformatted.
            Assert.Equal("Hello {0}, {1}", resourcehelper.GetResString("Greeting"));
            Assert.Equal("plain {text}", resourcehelper.GetResString("Plain", "x"));
            // A missing name yields a comment-like text naming the key, not null or an exception.
            Assert.Equal("/* -- Variable 'Missing' does not exist in the resource file -- */", resourcehelper.GetResString("Missing"));
            Assert.True(resourcehelper.CheckResStringExists("PLAIN"));
            Assert.False(resourcehelper.CheckResStringExists("Missing"));

            Assert.Equal(16, resourcehelper.GetResIcon("Sign").Width);
            Assert.Equal(4, resourcehelper.GetResImage("Picture").Width);
            // Asking for an image under an icon's name gives null, as does asking for a missing
            // icon.
            Assert.Null(resourcehelper.GetResImage("Sign"));
            Assert.Null(resourcehelper.GetResIcon("Missing"));
        }
    }
}
