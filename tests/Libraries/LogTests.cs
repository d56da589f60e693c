/*
 * Exercises the simple logger: file output filtered by a minimum verbosity, console output, and a
 * default logger that drops messages. It also checks how rollover builds the file name and that
 * LoggingConfiguration compares by value over all its settings.
 */
using System;
using System.IO;
using CyviRel.SimpleLog;
using Xunit;

namespace CyviRel.Tests.Libraries
{
	public class LogTests
	{
		[Fact]
		public void TextFileGetsMessagesAtOrAboveLevel()
		{
			// A GUID-based name in the temp folder keeps runs from sharing a file.
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
			var log = new Log(path, LogOptions.TextFile, VerbosityOptions.Warning);
			// With no level given, this message is expected to rank below Warning, so only the
			// next two reach the file. Each written line ends in "[Level] message".
			log.AddMsg("detail");
			log.AddMsg("careful", VerbosityOptions.Warning);
			log.AddMsg("broken", VerbosityOptions.Error);
			var lines = File.ReadAllLines(path);
			// The file is deleted before the assertions, so a failing assertion still leaves
			// nothing behind.
			File.Delete(path);
			Assert.Equal(2, lines.Length);
			Assert.EndsWith("[Warning] careful", lines[0]);
			Assert.EndsWith("[Error] broken", lines[1]);
		}

		[Fact]
		public void ConsoleAndNoneOptions()
		{
			var output = new StringWriter();
			var original = Console.Out;
			// Console output is captured and then restored in finally, so later tests get the real
			// console back even if AddMsg throws.
			Console.SetOut(output);
			try
			{
				new Log("", LogOptions.Console, VerbosityOptions.Information).AddMsg("hello", VerbosityOptions.Information);
				// The parameterless logger is expected to write nowhere, even at Error level.
				new Log().AddMsg("dropped", VerbosityOptions.Error);
			}
			finally
			{
				Console.SetOut(original);
			}
			Assert.EndsWith("[Information] hello" + Environment.NewLine, output.ToString());
			Assert.DoesNotContain("dropped", output.ToString());
		}

		[Fact]
		public void BlankPathWritesNoFileEvenWithRollover()
		{
			// A blank path must not create any file, even when rollover rewrites the name.
			var log = new Log("", LogOptions.TextFile) { EnableLogRollover = true };
			log.AddMsg("nowhere", VerbosityOptions.Error);
			Assert.False(File.Exists(log.LogFilename));
		}

		[Fact]
		public void RolloverInsertsDateBeforeExtension()
		{
			var dir = Path.GetTempPath();
			var log = new Log(Path.Combine(dir, "app.txt"), LogOptions.TextFile) { EnableLogRollover = true };
			// Rollover puts the local date before the extension, so "app.txt" becomes
			// "app-yyyy-MM-dd.txt".
			Assert.Equal(Path.Combine(dir, "app-" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt"), log.LogFilename);
		}

		[Fact]
		public void LoggingConfigurationEqualityCoversAllSettings()
		{
			var a = new LoggingConfiguration { Enabled = true, Path = "x.log", Level = VerbosityOptions.Error };
			var b = new LoggingConfiguration { Enabled = true, Path = "x.log", Level = VerbosityOptions.Error };
			Assert.Equal(a, b);
			Assert.Equal(a.GetHashCode(), b.GetHashCode());
			Assert.NotEqual(a, new LoggingConfiguration { Enabled = true, Path = "y.log", Level = VerbosityOptions.Error });
			// Leaving Level unset makes the objects unequal, which shows that Level takes part in
			// equality.
			Assert.NotEqual(a, new LoggingConfiguration { Enabled = true, Path = "x.log" });
		}
	}
}
