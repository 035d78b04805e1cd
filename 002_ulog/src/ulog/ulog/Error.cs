/*
 * Integer status codes returned by the file and logging methods.
 */
namespace ulog {
    // Error クラス
    public class Error {
        // 定数宣言
        public const int NORMAL     = 0;
        public const int ERROR      = 1;
        public const int SYS_ERROR  = 9;
    }
}
