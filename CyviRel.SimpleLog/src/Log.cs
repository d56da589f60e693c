using System;
using System.Diagnostics;
using System.IO;
using CyviRel.VAF.Configuration;

namespace CyviRel.SimpleLog
{

	/// <summary>
	/// Option for how message should be logged.
	/// </summary>
	public enum LogOptions
	{
		/// <summary>
		/// Console log.
		/// </summary>
		Console,
		/// <summary>
		/// File log.
		/// </summary>
		TextFile,
		/// <summary>
		/// No logging.
		/// </summary>
		None
	}

	/// <summary>
	/// This parameter is set in settings (as int).
	/// Smaller int value -> allow more verbose messages.
	/// High verbosity ->
	///		Small verbosity
	///		Medium verbosity
	///		High verbosity
	///		Critical information
	/// </summary>
	public enum VerbosityOptions
	{
		/// <summary>
		/// Values rise with severity from Trace = 0, and AddMsg drops any message whose value is
		/// below the configured level, so members must stay in this order.
		/// </summary>
		[JsonConfEditor(Label = "Trace")]
		/// <summary>
		/// Continuous error investigation.
		/// </summary>
		Trace = 0, // Continuous error investigation

		[JsonConfEditor(Label = "Debug")]
		/// <summary>
		/// When debugging. Similar to Trace, but may be used in a released product.
		/// </summary>
		Debug, //Similar to Trace, but may be used in a released product

		//...production starts...//
		[JsonConfEditor(Label = "Information")]
		/// <summary>
		/// Extra informative messages. Normally, nothing worth mentioning. Only welcome status messages.
		/// </summary>
		Information, // Extra informative messages. Normally, nothing worth mentioning. Only welcome status messages.
		[JsonConfEditor(Label = "Warning")]
		/// <summary>
		/// Warnings about something that is not normal, but the operation can still be completed.
		/// </summary>
		Warning, // If we have warnings, we can still complete the operation
		[JsonConfEditor(Label = "Error")]
		/// <summary>
		/// Error(s) occured and the operation could not be completed.
		/// </summary>
		Error // Something was wrong. The operation can't be completed corectly
	}

	/// <summary>
	/// Log implementation.
	/// </summary>
	[Serializable]
	public class Log
	{
		/// <summary>
		/// This thread lock object is used in AddMsg when not passing an own thread lock object.
		/// This way, AddMsg  can never accidentally use its caller object as a thread lock object and cause a deadlock.
		/// </summary>
		private readonly object defaultThreadLock = new object();
		private readonly string filename;
		private readonly string fileExtension;

		/// <summary>
		/// Gets the filename that this object logs to.
		/// </summary>
		public string LogFilename => this.EnableLogRollover ? $"{filename}-{DateTime.Now:yyyy-MM-dd}{fileExtension}" : $"{filename}{fileExtension}";
		public bool EnableLogRollover { get; set; }
		public LogOptions LogOptions { get; set; }
		public VerbosityOptions VerbosityOptions { get; set; }
		/// <summary>
		/// Creates log object.
		/// </summary>
		/// <param name="logFilename">Path to log file. If blank, nothing is written to a file.</param>
		/// <param name="logOptions"></param>
		/// <param name="verbosityOptions"></param>
		public Log(string logFilename, LogOptions logOptions, VerbosityOptions verbosityOptions = VerbosityOptions.Debug)
		{
			if (string.IsNullOrEmpty(logFilename) == false)
			{
				this.fileExtension = Path.GetExtension(logFilename);
				// Splitting off the extension lets rollover insert the date before it:
				// "C:\logs\app.txt" becomes "C:\logs\app-2024-01-31.txt".
				this.filename = Path.Combine(Path.GetDirectoryName(logFilename), Path.GetFileNameWithoutExtension(logFilename)) ;
			}
			else
			{
				this.filename = String.Empty;
				this.fileExtension = String.Empty;
			}
			this.LogOptions = logOptions;
			this.VerbosityOptions = verbosityOptions;
		}

		/// <summary>
		/// Creates a log object that does not log anything.
		/// </summary>
		public Log() : this("", LogOptions.None, VerbosityOptions.Debug) { }

		/// <summary>
		/// Add message to log.
		/// </summary>
		/// <param name="message">Message to add.</param>
		/// <param name="verbosityOfThisMsg">Verbosity.</param>
		public void AddMsg(string message, VerbosityOptions verbosityOfThisMsg = VerbosityOptions.Debug, Object threadLockObject = null /* Supply all to AddMsg to prevent deadlocks */)
		{
			if (this.LogOptions == LogOptions.None)
				return;

			// Enum values compare as ints: with level Warning (3), a Debug (1) message is dropped
			// while Warning and Error pass.
			if (verbosityOfThisMsg < VerbosityOptions)
				return;

			// Read once so the check, the message and the write all use the same date even if the
			// call crosses midnight.
			var logFilename = LogFilename;
			if (this.LogOptions == LogOptions.TextFile)
			{
				// A blank path at construction leaves filename and extension empty. The path itself
				// is checked, as rollover would still yield a name like "-2024-01-31".
				if (string.IsNullOrWhiteSpace(this.filename + this.fileExtension))
				{
					return; // Cannot write
				}
			}

			string logMessage = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss ")
				+ "[" + verbosityOfThisMsg.ToString() + "] " + message;

			switch (this.LogOptions)
			{
				case LogOptions.Console:
					Console.WriteLine(logMessage);
					break;

				case LogOptions.TextFile:
					try
					{
						// Writers only exclude each other when they pass the same lock object;
						// separate Log instances on one file each lock their own default object.
						lock (threadLockObject ?? this.defaultThreadLock) 	// Use object identity as the thread entry criteria
						{	

							// Opening and closing the file per message keeps no handle between
							// calls, at the cost of one open per line.
							using (var sr = File.AppendText(logFilename))
							{
								sr.WriteLine(logMessage);
							}
						}
					}
					catch(Exception e)
					{
						// Write failures are reported on standard error and never thrown, so
						// logging cannot break the caller.
						Console.Error.WriteLine("Adding log message failed: {0}. Exception: {1}", logMessage, e.ToString());
					}
					break;
			}
		}
	}
}
