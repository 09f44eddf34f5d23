/*
 * Pairs an exception with extra dialog text and formats the message, that text and the stack trace
 * for display.
 */
using System;

namespace Grouper.CustomControls {
	public class MessagePlusException {
		public Exception X;
		public string text;

		public MessagePlusException(string t, Exception _x) {
			text = t; X = _x;
		}

		public override string ToString() {
			return X.Message + "\n\nDialog Info:\n" + text + "\n\n" + X.StackTrace;
		}
	}
}
