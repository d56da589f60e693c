/*
 * Runs IdolEductionRunner against the GrammarInfoExtractor tool with a temporary grammar file, and
 * checks that the tool's hits come back grouped by entity and by matched text.
 */
using System;
using System.IO;
using System.Linq;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Eduction;
using Xunit;

namespace CyviRel.Tests.EntityExtractors
{
	/// <summary>
	/// The grammar runner with the stand-in grammar tool copied next to the tests.
	/// </summary>
	public class EductionRunnerTests
	{
		[Fact]
		public void ToolHitsAreGroupedByEntityAndText()
		{
			var grammar = Path.GetTempFileName();
			// The comment line and the rule for the unrequested entity "other" are skipped,
			// leaving \d{3} for order/number.
			File.WriteAllText(grammar, "# test grammar\norder/number\t\\d{3}\nother\tOrder\n");
			var conf = new IdolEductionInvocationConfiguration();
			conf.GrammarFiles.Add(grammar);
			conf.Entities.Add("order/number");
			var runner = new IdolEductionRunner(null, 60, 0.6, "grammar")
			{
				ResolvedGrammarInfoExtractorToolPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GrammarInfoExtractor.exe")
			};

			// Places count in chars, so ä takes one place and 123 starts at 9 and 17. The 456 in
			// 456-7 is expected to be left out, with "-" passed here.
			var result = runner.GetIdolResultUsingGrammars(conf, "-", "Tilaus ä 123 and 123, not 456-7, but 999");
			File.Delete(grammar);

			var entity = Assert.Single(result);
			Assert.Equal("order/number", entity.Key);
			Assert.Equal(new[] { "123", "999" }, entity.Value.Select(a => a.Text));
			Assert.Equal(new[] { 9, 17 }, entity.Value[0].Occurrences.Select(o => o.Begin));
			Assert.Equal("grammar", entity.Value[1].Occurrences[0].Sources.Single().Name);
			Assert.Equal(0.6, entity.Value[1].Confidence);
		}
	}
}
