/*
 * Extension methods that read the innermost stack frame of an exception, where it was thrown; the
 * line number is 0 when no debug symbol information is available.
 */
using System;

namespace Zenlebex.Sqs.Common
{
	public static class ExceptionHelper
	{
		public static int LineNumber(this Exception e)
		{
			var trace = new System.Diagnostics.StackTrace(e, true);
			var frame = trace.GetFrame(0);
			return frame.GetFileLineNumber();
		}
		
		public static string ExceptDetail(this Exception e)
		{
			var trace = new System.Diagnostics.StackTrace(e, true);
			var frame = trace.GetFrame(0);
			return string.Format("Method: {0}\nFile: {1}\nLine Number: {2}", frame.GetMethod(), frame.GetFileName(), frame.GetFileLineNumber());
		}
	}
}
