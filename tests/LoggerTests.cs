/*
 * Drives the file logger against a fresh temporary folder and reads the log back as UTF-16 text.
 * The tests cover level filtering, the line layout of application, unit, level and message,
 * cutting the file down to a tail of kilobytes, and a size cap kept after each write. Dispose
 * deletes the folder with everything in it.
 */
using System;
using System.IO;
using System.Text;
using Quest.Compare.General.Sys;
using Quest.Compare.General.SysInterfaces;
using Xunit;

namespace Quest.Compare.General.Sys.Tests
{
    /// <summary>Job 11: log to a file.</summary>
    public class LoggerTests : IDisposable
    {
        /// <summary>
        /// A new GUID in the folder name gives each test its own folder, since xUnit builds a new
        /// class instance for each test.
        /// </summary>
        private readonly string m_sFolder = Path.Combine(Path.GetTempPath(), "QuestSysLog" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(m_sFolder, true);
        }

        private string Read(Logger logger)
        {
            // Reading with Encoding.Unicode relies on the logger writing UTF-16.
            return File.ReadAllText(logger.FullName, Encoding.Unicode);
        }

        [Fact]
        public void LinesCarryApplicationUnitAndLevelAndLowLevelsAreDropped()
        {
            Logger logger = new Logger("App", m_sFolder, "log.txt");
            // With the minimum at Info, the Debug line is dropped, and so is the Write without a
            // level, so its default level lies below Info.
            logger.MinLoggingLevel = LogInfoLevel.Info;
            logger.Write("dropped", LogInfoLevel.Debug, "Unit");
            logger.Write("plain");
            logger.Write("kept", LogInfoLevel.Warning, "Unit\nTwo");
            logger.Write("two\nlines", LogInfoLevel.Error);

            string sLog = Read(logger);
            Assert.DoesNotContain("dropped", sLog);
            Assert.DoesNotContain("plain", sLog);
            // A newline in the unit name becomes a space, and the fields are joined by "; ".
            Assert.Contains("; App; Unit Two; Warning; kept" + Environment.NewLine, sLog);
            // Continuation lines are indented.
            Assert.Contains("; App; ; Error; two\n\tlines" + Environment.NewLine, sLog);
        }

        [Fact]
        public void TruncationKeepsTheLastKilobytesAndLaterWritesStillLand()
        {
            Logger logger = new Logger("App", m_sFolder, "log.txt");
            for (int nI = 0; nI < 100; nI++)
                logger.Write("line " + nI);
            logger.TruncateLogfile(1);
            string sKept = Read(logger);
            // After 100 lines, truncating to 1 kilobyte leaves at most 1024 bytes plus 2.
            Assert.True(new FileInfo(logger.FullName).Length <= 1024 + 2);
            Assert.EndsWith("line 99" + Environment.NewLine, sKept);
            Assert.DoesNotContain("line 1" + Environment.NewLine, sKept);

            // Truncating to 0 kilobytes empties the file, and a later write still lands in it.
            logger.TruncateLogfile(0);
            Assert.Equal(0, new FileInfo(logger.FullName).Length);
            logger.Write("after");
            Assert.Contains("after", Read(logger));
        }

        [Fact]
        public void MaxSizeIsKeptByTheWriteThatPassesIt()
        {
            Logger logger = new Logger("App", m_sFolder, "log.txt");
            // The cap is given in kilobytes: 20 allows 20 * 1024 bytes, checked after each of 300
            // writes.
            logger.SetMaxLogfileSize(20);
            for (int nI = 0; nI < 300; nI++)
            {
                logger.Write("line " + nI);
                Assert.True(new FileInfo(logger.FullName).Length <= 20 * 1024);
            }
        }
    }
}
