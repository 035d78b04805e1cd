/*
 * xUnit tests for the Log class that write through Log into a fresh temporary folder and read the
 * output back as Shift-JIS text. They check custom format tokens, the layout used for an empty
 * format, exception logging, the error path for a missing folder, and the output of the testUlog
 * program run through reflection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace ulog.Tests {
    // Log クラスのテスト
    public class LogTest : IDisposable {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own uniquely named
        /// folder.
        /// </summary>
        public LogTest() {
            _Dir = Path.Combine(Path.GetTempPath(), "ulogTest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_Dir);
        }

        public void Dispose() {
            // The delete is recursive, so log files written by a test are removed with the folder.
            Directory.Delete(_Dir, true);
        }

        [Fact]
        public void TestUlogWritesOneLineOfEachKind() {
            string current = Directory.GetCurrentDirectory();
            // The current directory is process-wide, so it is restored in finally even if Main
            // throws.
            Directory.SetCurrentDirectory(_Dir);
            try {
                Assembly.Load("testUlog").GetType("testUlog.Program")
                    .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { new string[0] });
            } finally {
                Directory.SetCurrentDirectory(current);
            }

            // On Windows the second path is rooted, so Path.Combine returns it unchanged and the
            // file is read from that absolute path.
            string[] lines = readLog(Path.Combine(_Dir, @"C:\tmp\testUlog.log")).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            string[] marks = { "[_START_]", "[_DEBUG_]", "[_INFO__]", "[WARNING]", "[__ERR__]", "[__END__]" };
            string[] messages = { "開始ログ", "デバッグログ", "情報ログ", "警告ログ", "エラーログ", "終了ログ" };
            // Exactly six lines are expected, in the order start, debug, info, warning, error,
            // end.
            Assert.Equal(6, lines.Length);
            for (int i = 0; i < lines.Length; i++) {
                Assert.EndsWith(" " + marks[i] + " Program Void Main(System.String[]) " + messages[i], lines[i]);
            }
        }

        [Fact]
        public void CustomFormatReplacesEveryToken() {
            Log lo = newLog("%DateTime%|%LogKind%|%IpAddr%|%UserName%|%ProcessName%|%ClassName%|%MethodName%|%Message%");
            Assert.Equal(Error.NORMAL, lo.PutWarning("一行目"));
            Assert.Equal(Error.NORMAL, lo.PutDebug("二行目"));

            string[] lines = readLog(logFile()).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            // The caller is reported as the class name and the reflected method signature.
            string rest = "|" + System.Net.Dns.GetHostName() + "|" + Environment.UserName + "|" + Process.GetCurrentProcess().ProcessName +
                          "|LogTest|Void CustomFormatReplacesEveryToken()|";
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("|[WARNING]" + rest + "一行目", lines[0]);
            Assert.EndsWith("|[_DEBUG_]" + rest + "二行目", lines[1]);
            // DateTime.Parse throws unless the first field is a parseable date, which fails the
            // test.
            DateTime.Parse(lines[0].Split('|')[0]);
        }

        [Fact]
        public void EmptyFormatGivesDefaultLayout() {
            Log lo = newLog(string.Empty);
            lo.PutInformation("既定");

            Assert.EndsWith(" [_INFO__] " + System.Net.Dns.GetHostName() + " " + Environment.UserName + " " + Process.GetCurrentProcess().ProcessName +
                            " LogTest Void EmptyFormatGivesDefaultLayout() 既定" + Environment.NewLine, readLog(logFile()));
        }

        [Fact]
        public void PutErrorWritesExceptionMessageAndStackTrace() {
            Log lo = newLog("%LogKind% %Message%");
            try {
                throw new InvalidOperationException("例外発生");
            } catch (Exception ex) {
                lo.PutError(ex);
                // The exception text is followed by a space and the stack trace; the assertion
                // stays inside catch because it needs ex.
                Assert.Equal("[__ERR__] 例外発生 " + ex.StackTrace + Environment.NewLine, readLog(logFile()));
            }
        }

        [Fact]
        public void MissingFolderReturnsErrorAndWritesNothing() {
            Log lo = newLog(string.Empty);
            lo.LogPath = Path.Combine(_Dir, "none", "tmp");

            Assert.Equal(Error.SYS_ERROR, lo.PutStart("書けない"));
            Assert.NotEmpty(lo.Message);
            // The temp folder must stay empty, so Log must not create the missing folders.
            Assert.Empty(Directory.GetFileSystemEntries(_Dir));
        }

        // テスト用 Log 作成
        private Log newLog(string format) {
            Log lo = new Log();
            lo.LogPath = _Dir;
            lo.LogFileName = "test.log";
            lo.Format = format;
            return lo;
        }

        private string logFile() {
            // LogPath and LogFileName are joined with a backslash, the Windows separator.
            return _Dir + "\\test.log";
        }

        private string readLog(string path) {
            return File.ReadAllText(path, Encoding.GetEncoding("Shift-JIS"));
        }

        // メンバー変数
        private string _Dir;
    }
}
