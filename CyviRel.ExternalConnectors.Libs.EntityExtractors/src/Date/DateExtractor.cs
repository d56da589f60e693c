using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.SimpleLog;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Date
{
	/// <summary>
	/// Finds dates written in US English or Finnish forms. Every result's Text is the date in the
	/// default date format (ISO yyyy-MM-dd when none is set); one annotation per distinct date,
	/// one occurrence per place found. Dates that do not exist, like 31.2.2024, are skipped.
	/// </summary>
	public class DateExtractor
	{
		private readonly AddMsgDelegate addMsg;
		private readonly string dateFormat;
		private readonly bool tryProcessing2DigitYears;
		private readonly double confidenceDefault;
		private readonly string sourceName;
		private readonly Regex[] regexes;

		/// <param name="timeoutSeconds">Longest time one date pattern may run on a text; 0 means no limit.</param>
		/// <param name="defaultDateFormat">Format of the returned dates, e.g. "dd.MM.yyyy"; empty gives yyyy-MM-dd.</param>
		/// <param name="tryProcessing2DigitYears">Also accept "5.1.24" as 2024-01-05.</param>
		public DateExtractor(AddMsgDelegate addMsg, uint timeoutSeconds, string defaultDateFormat, bool tryProcessing2DigitYears, double confidenceDefault, string sourceName)
		{
			this.addMsg = addMsg;
			dateFormat = string.IsNullOrWhiteSpace(defaultDateFormat) ? DateForms.IsoFormat : defaultDateFormat;
			this.tryProcessing2DigitYears = tryProcessing2DigitYears;
			this.confidenceDefault = confidenceDefault;
			this.sourceName = sourceName;
			var timeout = timeoutSeconds == 0 ? Regex.InfiniteMatchTimeout : TimeSpan.FromSeconds(timeoutSeconds);
			regexes = DateForms.Patterns.Select(p => new Regex(p, DateForms.RegexOptions, timeout)).ToArray();
		}

		/// <summary>"January 5, 2024", "Jan. 5th 2024".</summary>
		public List<EntityAnnotation> ExtractLongUsDates(string text, string targetName, EntityExtractionOptions options)
		{
			return Extract(text, targetName, options, DateForm.LongUs);
		}

		/// <summary>"5.1.2024", "05. 01. 2024" and, when allowed, "5.1.24".</summary>
		public List<EntityAnnotation> ExtractFinnishDates(string text, string targetName, EntityExtractionOptions options)
		{
			return Extract(text, targetName, options, DateForm.Finnish);
		}

		/// <summary>"5. tammikuuta 2024".</summary>
		public List<EntityAnnotation> ExtractWrittenFinnishDates(string text, string targetName, EntityExtractionOptions options)
		{
			return Extract(text, targetName, options, DateForm.WrittenFinnish);
		}

		/// <summary>"5 January 2024", "5th Jan, 2024".</summary>
		public List<EntityAnnotation> ExtractLooseUsDates(string text, string targetName, EntityExtractionOptions options)
		{
			return Extract(text, targetName, options, DateForm.LooseUs);
		}

		/// <summary>
		/// Any of the forms above and ISO "2024-01-05". Language "fi" (any case) limits the search to Finnish
		/// forms and ISO, "en" to English forms and ISO; any other code (e.g. "un") uses all forms.
		/// </summary>
		public List<EntityAnnotation> ExtractAnyDates(string text, string language, string targetName, double confidence)
		{
			var lang = (language ?? "").ToLowerInvariant();
			var forms = lang == "fi" ? DateForms.Finnish : lang == "en" ? DateForms.English : DateForms.All;
			return Extract(text, targetName, new EntityExtractionOptions { Confidence = confidence }, forms);
		}

		private List<EntityAnnotation> Extract(string text, string targetName, EntityExtractionOptions options, params DateForm[] forms)
		{
			var results = new List<EntityAnnotation>();
			var confidence = options.Confidence > 0 ? options.Confidence : confidenceDefault;
			try
			{
				foreach (var form in forms)
				{
					foreach (Match match in regexes[(int)form].Matches(text))
					{
						if (!DateForms.TryGetDate(match, tryProcessing2DigitYears, out var date))
						{
							continue;
						}
						var value = date.ToString(dateFormat, options.CultureInfo ?? CultureInfo.InvariantCulture);
						if (options.Blacklist == null || !options.Blacklist.Contains(value))
						{
							Annotations.Add(results, value, targetName, sourceName, match.Index, match.Index + match.Length, confidence);
						}
					}
				}
			}
			catch (RegexMatchTimeoutException)
			{
				addMsg?.Invoke($"Date extraction for {targetName} timed out; keeping {results.Count} dates found so far.", VerbosityOptions.Warning);
			}
			return results;
		}
	}
}
