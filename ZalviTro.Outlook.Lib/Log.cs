/*
 * Writes diagnostic lines to the console in color and to error.log under the settings folder,
 * prefixing each with INFO, ERROR or MSG. The static constructor creates the log file on first use
 * of Log.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ZalviTro.Outlook.Lib
{
	public static class Log
	{
		public static string LogPath { get { return Path.Combine(ZalviTro.Outlook.Lib.Settings.SavePath, "error.log"); } }

		static Log()
		{
			// force log file to exist when this runs
			if (!File.Exists(LogPath))
			{
				File.Create(LogPath).Close();
			}
		}

		/// <summary>
		/// The console color is restored after each line. A failed file append is only reported on
		/// the console.
		/// </summary>
		private static void Write(string str, ConsoleColor color = ConsoleColor.White)
		{
			var prevColor = Console.ForegroundColor;
			Console.ForegroundColor = color;
			Console.WriteLine(str);
			Console.ForegroundColor = prevColor;
			try
			{
				File.AppendAllText(LogPath, $"{DateTime.UtcNow}: {str}{Environment.NewLine}");
			}
			catch
			{
				Console.WriteLine($"Unable to log message: {str}");
			}
		}

		public static void Info(string str)
		{
			Write($"INFO {str}", ConsoleColor.White);
		}

		public static void Exception(string str)
		{
			// This exception is never thrown, so the entry gets its default message and no stack
			// trace.
			Exception(str, new Exception());
		}

		public static void Exception(string str, Exception e)
		{
			Write($"ERROR {str}{Environment.NewLine}{e.Message}{e.StackTrace}", ConsoleColor.Red);
		}
		
		public static void ShowDialog(string message, MessageBoxIcon icon = MessageBoxIcon.Warning)
		{
			MessageBox.Show(message, "ZalviTro Outlook Addin", System.Windows.Forms.MessageBoxButtons.OK, icon);
			Write($"MSG {message}", ConsoleColor.White);
		}
	}
}
