/*
 * Exercises the static path helpers: combining a name with an assembly's folder or a base path,
 * emptying a folder of its files, making file names valid and unique, and comparing paths.
 */
using System;
using System.IO;
using Quest.Compare.General.Sys;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 15: path helpers.</summary>
    public class PathHelperTests
    {
        [Fact]
        public void CombineClearNameAndCompare()
        {
            string sFolder = Path.GetDirectoryName(typeof(PathHelper).Assembly.Location);
            Assert.Equal(Path.Combine(sFolder, "data.bin"), PathHelper.Combine(typeof(PathHelper).Assembly, "data.bin"));
            // A rooted second part is returned as it stands, whatever the base.
            Assert.Equal("/rooted", PathHelper.Combine(typeof(PathHelper).Assembly, "/rooted"));
            Assert.Equal("/a/b", PathHelper.Combine("/a", "b"));
            Assert.Equal("/b", PathHelper.Combine("/a", "/b"));

            string sTemp = Path.Combine(Path.GetTempPath(), "QuestSysPath" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(sTemp, "sub"));
            File.WriteAllText(Path.Combine(sTemp, "file.txt"), "x");
            // Only files are removed; the subfolder stays.
            PathHelper.ClearDirectory(sTemp);
            Assert.Empty(Directory.GetFiles(sTemp));
            Assert.True(Directory.Exists(Path.Combine(sTemp, "sub")));
            Directory.Delete(sTemp, true);
            // Clearing a folder that no longer exists throws nothing.
            PathHelper.ClearDirectory(sTemp);

            Assert.Equal("a_b", PathHelper.ReplaceInvalidFileNameChars("a/b", '_'));
            string sUnique = PathHelper.GenerateUniqueFilename("log_", string.Empty);
            // The unique part adds 32 characters to the 4 of the prefix "log_", differs between
            // calls, and RemoveUniqueIDFromFilename cuts it off again.
            Assert.Equal(4 + 32, sUnique.Length);
            Assert.NotEqual(sUnique, PathHelper.GenerateUniqueFilename("log_", string.Empty));
            Assert.Equal("log_", PathHelper.RemoveUniqueIDFromFilename(sUnique));

            // The comparison ignores case and a trailing separator.
            Assert.True(PathHelper.Equals("/Tmp/Dir/", "/tmp/dir"));
            Assert.False(PathHelper.Equals("/tmp/a", "/tmp/b"));
        }
    }
}
