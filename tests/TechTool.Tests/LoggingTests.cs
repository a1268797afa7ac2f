/*
 * Captures Logging's console output in a StringWriter and checks its line format: a [hh:mm:ss.fff]
 * stamp, level tags padded to the same width, WriteBuf's hex rows of 32 bytes, and no output while
 * logging is off.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace TechTool.Tests
{
    public class LoggingTests : IDisposable
    {
        private const string Stamp = @"^\[\d\d:\d\d:\d\d\.\d{3}\] ";

        private readonly TextWriter mConsole = Console.Out;
        private readonly StringWriter mOutput = new StringWriter();

        public LoggingTests()
        {
            // Redirected before the tracers are set up, since a console trace listener keeps the
            // Console.Out it was created with.
            Console.SetOut(mOutput);
            Logging.SetLogging(true);
            Logging.SetupTracers(true, false);
            // Drops whatever setup itself wrote, so each test sees only its own lines.
            mOutput.GetStringBuilder().Clear();
        }

        public void Dispose()
        {
            // Turns logging off and puts back the real console so the next test starts clean.
            Logging.SetLogging(false);
            Logging.SetupTracers(false, false);
            Console.SetOut(mConsole);
        }

        private string[] Lines()
        {
            // Output ends with a newline, so the split leaves one empty last item, which SkipLast
            // drops.
            return mOutput.ToString().Split(Environment.NewLine).SkipLast(1).ToArray();
        }

        [Fact]
        public void EachLine_HasItsTimestampAndTag()
        {
            Logging.Info("one");
            Logging.Warning("two");
            Logging.Error("three");
            Logging.WriteLine("four");

            string[] lines = Lines();
            Assert.Equal(4, lines.Length);
            Assert.Matches(Stamp + "INFO  one$", lines[0]);
            Assert.Matches(Stamp + "WARN  two$", lines[1]);
            Assert.Matches(Stamp + "ERROR three$", lines[2]);
            Assert.Matches(Stamp + "four$", lines[3]);
        }

        [Fact]
        public void NothingIsWritten_WhileLoggingIsOff()
        {
            Logging.SetLogging(false);
            Logging.Info("hidden");
            Logging.WriteBuf(new byte[] { 1, 2 });

            Assert.Equal("", mOutput.ToString());
        }

        [Fact]
        public void WriteBuf_WritesRowsOf32_AndEndsItsLine()
        {
            byte[] buf = Enumerable.Range(0, 40).Select(i => (byte)i).ToArray();
            Logging.WriteBuf(buf);
            Logging.Info("after");

            string[] lines = Lines();
            Assert.Equal(3, lines.Length);
            Assert.Matches(Stamp + "00 01 .* 1F $", lines[0]);
            // The stamp contains no spaces, so the token count minus one is the number of hex
            // bytes.
            Assert.Equal(32, lines[0].Split(' ', StringSplitOptions.RemoveEmptyEntries).Length - 1);
            // The second row, bytes 0x20 to 0x27, has no stamp, and Info starts a fresh line after
            // it, so WriteBuf ended its last row.
            Assert.Equal("20 21 22 23 24 25 26 27 ", lines[1]);
            Assert.Matches(Stamp + "INFO  after$", lines[2]);
        }
    }
}
