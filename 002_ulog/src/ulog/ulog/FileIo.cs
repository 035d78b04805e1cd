/*
 * Wraps one Shift-JIS text file for reading, appending or overwriting, and reports each outcome as
 * an Error code instead of throwing. Each Open call records its mode in _CurrentMode. CloseFile
 * later uses that mode to pick which stream to close, so one instance should go through open,
 * write and close in that order. Any caught exception leaves its text in Message for the caller to
 * read after a SYS_ERROR result.
 */
using System;
using System.IO;
using System.Text;

namespace ulog {
    internal class FileIo {
        internal string Message {
            get {
                return _Message;
            }
        }

        /// <summary>
        /// The mode is recorded before the open is attempted, so a later CloseFile targets the
        /// reader.
        /// </summary>
        internal int OpenFileRead(string fileName) {
            _CurrentMode = MODE_READ;
            return openFileDetail(_CurrentMode, fileName);
        }

        /// <summary>
        /// Append mode keeps existing content and adds lines at the end; StreamWriter creates the
        /// file if it does not exist.
        /// </summary>
        internal int OpenFileWriteAdd(string fileName) {
            _CurrentMode = MODE_WRITEADD;
            return openFileDetail(_CurrentMode, fileName);
        }

        /// <summary>
        /// With append set to false, an existing file is truncated before writing.
        /// </summary>
        internal int OpenFileWriteOver(string fileName) {
            _CurrentMode = MODE_WRITEOVER;
            return openFileDetail(_CurrentMode, fileName);
        }

        internal int CloseFile() {
            return closeFileDetail(_CurrentMode);
        }

        /// <summary>
        /// Writes the text followed by the writer's newline; a throwing write returns SYS_ERROR and
        /// sets Message.
        /// </summary>
        internal int WriteFile(string lineData) {
            try {
                _SWriter.WriteLine(lineData);
            } catch(Exception ex) {
                _Message = ex.Message;
                return Error.SYS_ERROR;
            }
            return Error.NORMAL;
        }

        private int openFileDetail(short mode, string fileName) {
            // Registering the code-pages provider is what lets Shift-JIS resolve on .NET Core,
            // where it is not built in.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Encoding enc = Encoding.GetEncoding("Shift-JIS");
            try {
                switch (mode) {
                    case MODE_READ:
                        _SReader = new StreamReader(fileName, Encoding.GetEncoding("Shift-Jis"));
                        break;
                    case MODE_WRITEADD:
                        _SWriter = new StreamWriter(fileName, true, enc);
                        break;
                    case MODE_WRITEOVER:
                        _SWriter = new StreamWriter(fileName, false, enc);
                        break;
                    // An unknown mode returns ERROR without setting Message.
                    default:
                        return Error.ERROR;
                }
            }
            catch(Exception ex) {
                _Message = ex.Message;
                return Error.SYS_ERROR;
            }
            
            return Error.NORMAL;
        }

        /// <summary>
        /// Chooses the stream from the mode stored by the last Open call; both write modes share
        /// the writer.
        /// </summary>
        private int closeFileDetail(short mode) {
            try {
                switch (mode) {
                    case MODE_READ:
                        _SReader.Close();
                        break;
                    case MODE_WRITEADD:
                    case MODE_WRITEOVER:
                        _SWriter.Close();
                        break;
                    default:
                        return Error.ERROR;
                }
            }
            catch (Exception ex) {
                _Message = ex.Message;
                return Error.SYS_ERROR;
            }

            return Error.NORMAL;
        }

        // 定数宣言
        private const short MODE_READ       = 1;
        private const short MODE_WRITEADD   = 2;
        private const short MODE_WRITEOVER  = 3;
        private const string STR_COL        = ":";
        private const string STR_SPACE      = " ";

        // メンバー変数
        private StreamReader _SReader;
        private StreamWriter _SWriter;
        private short _CurrentMode;
        private string _Message = string.Empty;
    }
}
