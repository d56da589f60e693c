// Stand-in for the outside grammar extraction tool: reads plain-text grammar files instead of the
// tool's own grammar format, and prints hits in the line format the grammar runner reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CyviRel.GrammarInfoExtractor
{
	/// <summary>
	/// Usage: GrammarInfoExtractor --grammar FILE... --entity ID... [--tangible CHARS] --text FILE
	///
	/// A grammar file holds one rule per line, "entityId TAB regex"; empty lines and lines starting
	/// with # are skipped. For every requested entity each regex match in the UTF-8 text file is
	/// printed as "entityId TAB begin TAB end TAB text" (end exclusive; tabs and line breaks in the
	/// text become spaces). A match is kept only when the characters just outside it are not
	/// letters, digits or tangible characters, so matches never cut a word in two.
	/// Exit code 0 on success, 1 on bad arguments.
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			var options = new Dictionary<string, List<string>>();
			for (var i = 0; i + 1 < args.Length; i += 2)
			{
				if (!options.ContainsKey(args[i]))
				{
					options[args[i]] = new List<string>();
				}
				options[args[i]].Add(args[i + 1]);
			}
			if (args.Length % 2 != 0 || !options.ContainsKey("--grammar") || !options.ContainsKey("--entity") || !options.ContainsKey("--text"))
			{
				Console.Error.WriteLine("Usage: GrammarInfoExtractor --grammar FILE... --entity ID... [--tangible CHARS] --text FILE");
				return 1;
			}

			var entities = new HashSet<string>(options["--entity"]);
			var tangible = options.ContainsKey("--tangible") ? options["--tangible"][0] : "";
			var text = File.ReadAllText(options["--text"][0], Encoding.UTF8);
			using (var output = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)))
			{
				foreach (var line in options["--grammar"].SelectMany(File.ReadAllLines))
				{
					var rule = line.Split(new[] { '\t' }, 2);
					if (rule.Length < 2 || line.StartsWith("#") || !entities.Contains(rule[0]))
					{
						continue;
					}
					foreach (Match match in Regex.Matches(text, rule[1]))
					{
						if (match.Length > 0 && !IsTokenChar(text, match.Index - 1, tangible) && !IsTokenChar(text, match.Index + match.Length, tangible))
						{
							output.WriteLine(string.Join("\t", rule[0], match.Index, match.Index + match.Length, Regex.Replace(match.Value, @"[\t\r\n]", " ")));
						}
					}
				}
			}
			return 0;
		}

		private static bool IsTokenChar(string text, int index, string tangible)
		{
			return index >= 0 && index < text.Length && (char.IsLetterOrDigit(text[index]) || tangible.IndexOf(text[index]) >= 0);
		}
	}
}
