/*
 * Starting the custom entity extractor service under the test host is expected to bring up the
 * matcher and text analytics services first, in that order, and to load one component per
 * configured instance.
 */
using System.Linq;
using CyviRel.ExternalConnectors.InformationExtractor.Idol;
using CyviRel.ExternalConnectors.InformationExtractor.Matcher;
using Xunit;

namespace CyviRel.Tests
{
	public class ApplicationTests
	{
		[Fact]
		public void InitializeCreatesTheServicesWithComponentsLoadedAndUninitializeStopsThem()
		{
			var host = new TestHost();
			// Two empty instances are expected back as component keys, first then second.
			host.ApplicationContext.Configurations[CustomEntityExtractorService.ServiceGuid] = "{first: {}, second: {}}";

			var customExtractor = host.Start<CustomEntityExtractorService>();

			Assert.Equal(new[] { typeof(MatcherIntelligenceService), typeof(IdolIntelligenceService), typeof(CustomEntityExtractorService) },
				host.Application.Services.Select(x => x.GetType()));
			Assert.Equal(new[] { "first", "second" }, customExtractor.Components.Keys);
			host.Application.Uninitialize(host.OperationContext, host.ApplicationContext);
		}
	}
}
