/*
 * Sets a ulog Log's folder, file name and line format, then writes one message with each of its
 * six Put methods, from start to end.
 */
using System;

using ulog;

namespace testUlog
{
	class Program
	{
		static void Main(string[] args )
		{
			Log	lo		= new Log();

			lo.LogPath	= @"C:\tmp";
			lo.LogFileName = "testUlog.log";
			lo.Format	= "%DateTime% %LogKind% %ClassName% %MethodName% %Message%";

			lo.PutStart(		"開始ログ");
			lo.PutDebug(		"デバッグログ");
			lo.PutInformation(	"情報ログ");
			lo.PutWarning(		"警告ログ");
			lo.PutError(		"エラーログ");
			lo.PutEnd(			"終了ログ");
		}
	}
}
