using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.SimpleLog;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Eduction
{
	/// <summary>
	/// Runs the outside grammar tool on a text and reads the entities it finds.
	///
	/// The tool is started as
	/// <c>tool --grammar FILE... --entity ID... [--tangible CHARS] --text TEXTFILE</c>
	/// (the text file is UTF-8) and must print one UTF-8 line per hit:
	/// <c>entityId TAB begin TAB end TAB text</c>, with begin and end (exclusive) being character
	/// positions in the text. Other lines are ignored.
	/// </summary>
	public class IdolEductionRunner
	{
		private readonly AddMsgDelegate addMsg;
		private readonly uint timeoutSeconds;
		private readonly double confidenceDefault;
		private readonly string sourceName;

		/// <summary>Full path of the grammar tool executable.</summary>
		public string ResolvedGrammarInfoExtractorToolPath { get; set; }

		/// <param name="timeoutSeconds">Longest time the tool may run; 0 means no limit.</param>
		public IdolEductionRunner(AddMsgDelegate addMsg, uint timeoutSeconds, double confidenceDefault, string sourceName)
		{
			this.addMsg = addMsg;
			this.timeoutSeconds = timeoutSeconds;
			this.confidenceDefault = confidenceDefault;
			this.sourceName = sourceName;
		}

		/// <summary>
		/// Returns, per entity id found, one annotation per distinct text with one occurrence per
		/// hit. When the tool runs past the timeout it is killed and the hits read until then are
		/// returned; a missing tool gives an empty result.
		/// </summary>
		public Dictionary<string, List<EntityAnnotation>> GetIdolResultUsingGrammars(IdolEductionInvocationConfiguration conf, string tangibleChars, string text)
		{
			var results = new Dictionary<string, List<EntityAnnotation>>();
			if (!File.Exists(ResolvedGrammarInfoExtractorToolPath))
			{
				addMsg?.Invoke($"Grammar tool not found at {ResolvedGrammarInfoExtractorToolPath}", VerbosityOptions.Error);
				return results;
			}

			var textFile = Path.GetTempFileName();
			var lines = new List<string>();
			try
			{
				File.WriteAllText(textFile, text, new UTF8Encoding(false));
				var arguments = new StringBuilder();
				foreach (var grammarFile in conf.GrammarFiles)
				{
					arguments.Append(" --grammar ").Append(Quote(grammarFile));
				}
				foreach (var entity in conf.Entities)
				{
					arguments.Append(" --entity ").Append(Quote(entity));
				}
				if (!string.IsNullOrEmpty(tangibleChars))
				{
					arguments.Append(" --tangible ").Append(Quote(tangibleChars));
				}
				arguments.Append(" --text ").Append(Quote(textFile));

				var startInfo = new ProcessStartInfo(ResolvedGrammarInfoExtractorToolPath, arguments.ToString().Trim())
				{
					UseShellExecute = false,
					CreateNoWindow = true,
					RedirectStandardOutput = true,
					StandardOutputEncoding = Encoding.UTF8
				};
				using (var process = new Process { StartInfo = startInfo })
				{
					process.OutputDataReceived += (sender, e) =>
					{
						if (e.Data != null)
						{
							lock (lines)
							{
								lines.Add(e.Data);
							}
						}
					};
					process.Start();
					process.BeginOutputReadLine();
					if (process.WaitForExit(timeoutSeconds == 0 ? -1 : (int)Math.Min(timeoutSeconds * 1000L, int.MaxValue)))
					{
						// Waiting again without a limit lets the last output lines arrive.
						process.WaitForExit();
						if (process.ExitCode != 0)
						{
							addMsg?.Invoke($"Grammar tool exited with code {process.ExitCode}", VerbosityOptions.Warning);
						}
					}
					else
					{
						process.Kill();
						addMsg?.Invoke($"Grammar tool did not finish in {timeoutSeconds} s and was stopped.", VerbosityOptions.Warning);
					}
				}
			}
			finally
			{
				File.Delete(textFile);
			}

			lock (lines)
			{
				foreach (var line in lines)
				{
					var parts = line.Split(new[] { '\t' }, 4);
					if (parts.Length == 4
						&& int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var begin)
						&& int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out var end))
					{
						if (!results.TryGetValue(parts[0], out var annotations))
						{
							annotations = new List<EntityAnnotation>();
							results.Add(parts[0], annotations);
						}
						Annotations.Add(annotations, parts[3], parts[0], sourceName, begin, end, confidenceDefault);
					}
				}
			}
			return results;
		}

		/// <summary>
		/// Quotes one argument the way the runtime splits command lines: quotes are escaped and
		/// backslashes before a quote doubled. (Mono on Unix reads runs of backslashes elsewhere
		/// differently; paths and ids do not contain them.)
		/// </summary>
		private static string Quote(string argument)
		{
			var quoted = new StringBuilder("\"");
			var backslashes = 0;
			foreach (var c in argument)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes).Append(c);
				backslashes = 0;
			}
			return quoted.Append('\\', backslashes * 2).Append('"').ToString();
		}
	}
}
