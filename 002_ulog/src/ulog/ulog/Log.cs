/*
 * Appends one formatted line to a log file per call, opening and closing the file each time. Each
 * public Put method passes a kind code to putLogDetail. That method reads the caller's class and
 * method from the stack, builds the line with makeMessageLine, and appends it through FileIo. The
 * host name, user and process name are captured once in the constructor. LogPath, LogFileName and
 * optionally Format should be set before logging. Failures come back as Error codes, with the text
 * left in Message.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace ulog {
    // Log クラス
    public class Log {
        /// <summary>
        /// Tokens that makeMessageLine replaces inside Format; String.Replace substitutes every
        /// occurrence of a token, not just the first.
        /// </summary>
        public const string FMT_DATE_TIME = "%DateTime%";
        public const string FMT_LOG_KIND  = "%LogKind%";
        public const string FMT_IP_ADDR   = "%IpAddr%";
        public const string FMT_USER_NAME = "%UserName%";
        public const string FMT_PROCESS_NAME = "%ProcessName%";
        public const string FMT_CLASS_NAME   = "%ClassName%";
        public const string FMT_METHOD_NAME  = "%MethodName%";
        public const string FMT_MESSAGE   = "%Message%";

        /// <summary>
        /// Machine and process details are read once here and reused for every line this instance
        /// writes.
        /// </summary>
        public Log() {
            _LogPath = string.Empty;
            _LogFileName = string.Empty;
            _ProcessName = Process.GetCurrentProcess().ProcessName;
            // _IpAddr receives the host name from Dns.GetHostName, and that name is what fills the
            // %IpAddr% token.
            _IpAddr = System.Net.Dns.GetHostName();
            _UserName = Environment.UserName;
        }

        // プロパティ一覧
        public string Message {
            get {
                return _Message;
            }
        }

        /// <summary>
        /// Line template built from the FMT_ tokens; an empty value selects the fixed
        /// space-separated layout.
        /// </summary>
        public string Format {
            get {
                return _Format;
            }
            set {
                _Format = value;
            }
        }

        /// <summary>
        /// Joined to LogFileName with a backslash to form the path that is opened on each write.
        /// </summary>
        public string LogPath {
            get {
                return _LogPath;
            }
            set {
                _LogPath = value;
            }
        }

        public string LogFileName {
            get {
                return _LogFileName;
            }
            set {
                _LogFileName = value;
            }
        }

        // メソッド一覧
        public int PutDebug(string message) {
            // Every Put method must call putLogDetail directly, because the caller is looked up
            // exactly two frames up; an extra wrapper layer would record the wrong class and
            // method.
            return putLogDetail(message, LOG_DEBUG);
        }
        public int PutStart(string message) {
            return putLogDetail(message, LOG_START);
        }
        public int PutEnd(string message) {
            return putLogDetail(message, LOG_END);
        }
        public int PutInformation(string message) {
            return putLogDetail(message, LOG_INFO);
        }
        public int PutWarning(string message) {
            return putLogDetail(message, LOG_WARNING);
        }
        public int PutError(string message) {
            return putLogDetail(message, LOG_ERR);
        }
        /// <summary>
        /// The exception message and stack trace are joined by a space and written as one ERR line.
        /// </summary>
        public int PutError(Exception ex) {
            return putLogDetail(ex.Message + STR_SPACE + ex.StackTrace, LOG_ERR);
        }

        // プライベート関数群
        // ログメッセージ取得
        private string makeMessageLine(string mark, string className, string methodName, string message) {
            try {
                string retValue;

                // フォーマットが指定されているか
                if (Format.Equals(string.Empty)) {
                    // Example line without a Format: the current-culture time, then "[_INFO__]",
                    // host, user, process, class, "Void Run()" and the message, all separated by
                    // single spaces.
                    return (DateTime.Now.ToString() + STR_SPACE + mark + STR_SPACE +
                             _IpAddr + STR_SPACE + _UserName + STR_SPACE + _ProcessName + STR_SPACE +
                             className + STR_SPACE + methodName + STR_SPACE + message);
                }

                // フォーマットが存在する場合
                retValue = Format;

                // Presence is tested against the original Format, but replacement happens on
                // retValue. Because %Message% is replaced last, token text inside the message
                // stays literal. Example: Format "%LogKind% %Message%" with PutWarning("disk low")
                // yields "[WARNING] disk low".
                if (Format.IndexOf(FMT_DATE_TIME) >= 0) {
                    retValue = retValue.Replace(FMT_DATE_TIME, DateTime.Now.ToString());
                }
                if (Format.IndexOf(FMT_LOG_KIND) >= 0) {
                    retValue = retValue.Replace(FMT_LOG_KIND, mark);
                }
                if (Format.IndexOf(FMT_IP_ADDR) >= 0) {
                    retValue = retValue.Replace(FMT_IP_ADDR, _IpAddr);
                }
                if (Format.IndexOf(FMT_USER_NAME) >= 0) {
                    retValue = retValue.Replace(FMT_USER_NAME, _UserName);
                }
                if (Format.IndexOf(FMT_PROCESS_NAME) >= 0) {
                    retValue = retValue.Replace(FMT_PROCESS_NAME, _ProcessName);
                }
                if (Format.IndexOf(FMT_CLASS_NAME) >= 0) {
                    retValue = retValue.Replace(FMT_CLASS_NAME, className);
                }
                if (Format.IndexOf(FMT_METHOD_NAME) >= 0) {
                    retValue = retValue.Replace(FMT_METHOD_NAME, methodName);
                }
                if (Format.IndexOf(FMT_MESSAGE) >= 0) {
                    retValue = retValue.Replace(FMT_MESSAGE, message);
                }
                return retValue;
            }
            catch(Exception ex) {
                _Message = ex.Message;
                return string.Empty;
            }
        }

        // ログメッセージ出力
        private int putLogDetail(string message, short logType) {
            try {
                // Frame 0 is putLogDetail, frame 1 is the Put method, and frame 2 is the code that
                // called it.
                StackTrace sTrace = new StackTrace();
                StackFrame sFrame;
                MethodBase method;
                string className;
                string methodName;
                int retValue;

                // 呼び出し元のクラス名取得
                sFrame = sTrace.GetFrame(2);
                className = sFrame.GetMethod().DeclaringType.Name;

                // 呼び出し元の関数名取得
                sFrame = new StackFrame(2);
                method = sFrame.GetMethod();
                // MethodBase.ToString gives the signature with its return type, such as "Void
                // Run()", not just the bare name.
                methodName = method.ToString();

                // ログ出力
                FileIo fio = new FileIo();
                // Opening and closing the file for each line means no file handle is held between
                // calls.
                retValue = fio.OpenFileWriteAdd(_LogPath + "\\" + _LogFileName);
                if (retValue != Error.NORMAL) {
                    _Message = fio.Message;
                    return retValue;
                }
                fio.WriteFile(makeMessageLine(getMark(logType), className, methodName, message));
                fio.CloseFile();
            }
            catch(Exception ex) {
                _Message = ex.Message;
                return Error.SYS_ERROR;
            }
            return Error.NORMAL;
        }

        // メッセージ種別
        private string getMark(short logType) {
            switch (logType) {
                case LOG_DEBUG:
                    return "[_DEBUG_]"; 
                case LOG_ERR:
                    return "[__ERR__]";
                case LOG_INFO:
                    return "[_INFO__]";
                case LOG_WARNING:
                    return "[WARNING]";
                case LOG_START:
                    return "[_START_]";
                case LOG_END:
                    return "[__END__]";
                case LOG_NONE:
                    return "[-------]";
                default:
                    return string.Empty;
            }
        }

        // 定数宣言
        private const string STR_SPACE = " ";
        private const string STR_COL = ":";

        /// <summary>
        /// Kind codes passed from the Put methods into putLogDetail and translated by getMark.
        /// </summary>
        private const short LOG_DEBUG = 0x00;
        private const short LOG_START = 0x01;
        private const short LOG_END = 0x02;
        private const short LOG_INFO = 0x03;
        private const short LOG_WARNING = 0x04;
        private const short LOG_ERR = 0x05;
        private const short LOG_NONE = 0x09;

        // メンバー変数
        private string _Format = string.Empty;
        private string _IpAddr = string.Empty;
        private string _LogPath = string.Empty;
        private string _LogFileName = string.Empty;
        private string _Message = string.Empty;
        private string _ProcessName = string.Empty;
        private string _UserName = string.Empty;
    }
}
