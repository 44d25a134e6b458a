/*
 * Shows another cursor, the wait cursor by default, while an action runs, then restores the
 * earlier one.
 */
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
			// Captured before the swap so the finally block can put it back.
			var prevCursor = Cursor.Current;
			Cursor.Current = newCursor;
			try
			{
				action.Invoke();
			}
			finally
			{
				// Restored even when the action throws.
				Cursor.Current = prevCursor;
			}
		}
	}
}
