using System;
using System.Windows.Forms;

namespace ZalviTro.Outlook.Lib
{
	public static class UI
	{
		public static void SwapCursorDuring(Action action)
		{
			SwapCursorDuring(action, Cursors.WaitCursor);
		}
		
		public static void SwapCursorDuring(Action action, Cursor newCursor)
		{
			var prevCursor = Cursor.Current;
			Cursor.Current = newCursor;
			// If the action throws, the previous cursor is not restored.
			action.Invoke();
			Cursor.Current = prevCursor;
		}
	}
}
