using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Yahoo.Shared
{
	/// <summary>
	/// Overrides the OOTB <see cref="System.Diagnostics.TextWriterTraceListener"/>
	/// which provides a timestamp for each message written to the debug output.
	/// </summary>
	public class TimeStamperTextWriterTraceListener: TextWriterTraceListener
	{
		/// <summary>
		/// See OOTB <see cref="System.Diagnostics.TextWriterTraceListener"/> for documentation.
		/// </summary>
		public TimeStamperTextWriterTraceListener(Stream stream, string name): base(stream, name) {}
		/// <summary>
		/// See OOTB <see cref="System.Diagnostics.TextWriterTraceListener"/> for documentation.
		/// </summary>
		public TimeStamperTextWriterTraceListener(Stream stream): base(stream) {}
		/// <summary>
		/// See OOTB <see cref="System.Diagnostics.TextWriterTraceListener"/> for documentation.
		/// </summary>
		public TimeStamperTextWriterTraceListener(string fileName, string name): base(fileName, name) {}
		/// <summary>
		/// See OOTB <see cref="System.Diagnostics.TextWriterTraceListener"/> for documentation.
		/// </summary>
		public TimeStamperTextWriterTraceListener(string fileName): base(fileName) {}
		/// <summary>
		/// See OOTB <see cref="System.Diagnostics.TextWriterTraceListener"/> for documentation.
		/// </summary>
		public TimeStamperTextWriterTraceListener(TextWriter writer, string name): base(writer, name) {}
		/// <summary>
		/// See OOTB <see cref="System.Diagnostics.TextWriterTraceListener"/> for documentation.
		/// </summary>
		public TimeStamperTextWriterTraceListener(TextWriter writer): base(writer) {}

		/// <summary>
		/// See OOTB <see cref="System.Diagnostics.TextWriterTraceListener"/> for documentation.
		/// </summary>
		/// <param name="message">message to write</param>
		public override void Write(string message)
		{
			// The timestamp goes before every Write call, so several Write calls on one line each
			// get their own timestamp.
			base.Write( getPreambleMessage() + message );
			// The flush after each message keeps the log file current if the process exits
			// abruptly, at the cost of a disk write per message.
			this.Flush();
		}

		/// <summary>
		/// See OOTB <see cref="System.Diagnostics.TextWriterTraceListener"/> for documentation.
		/// </summary>
		/// <param name="message">message to write</param>
		public override void WriteLine(string message)
		{
			base.WriteLine( getPreambleMessage() + message );
			this.Flush();
		}

		/// <summary>
		/// Without inlining, this method stays a separate frame on the stack.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string getPreambleMessage()
		{
			StringBuilder result = new StringBuilder();
			result.Append("[");
			// The time uses local time and the current culture's default format, so the log text
			// differs between machines. A result looks like "[<time>] " followed by two tabs.
			result.Append( DateTime.Now.ToString() );
			result.Append("] ");
			result.Append("\t\t");

			return result.ToString();
		}
	}
}
