/*
 * Checks how ApplicationFlaggedFeatures turns the host's execution mode into on or off for each
 * flag. It compares the mode with the maturity each flag declares, lets a per-feature server
 * override replace that result, and treats a null context like a release host.
 */
using CyviRel.Extensibility.Applications;
using CyviRel.ExternalConnectors.Libs.FlaggedFeatures;
using Xunit;

namespace CyviRel.Tests.Libraries
{
	public class ApplicationFlaggedFeaturesTests
	{
		/// <summary>
		/// Builds the flags over a fresh host context. An override value is stored only when a
		/// feature name is given.
		/// </summary>
		private static ApplicationFlaggedFeatures Features(string mode, string feature = null, string maturityOverride = null)
		{
			var context = new HostApplicationContext();
			context.ServerAccess.ExecutionMode = mode;
			if (feature != null)
				context.ServerAccess.FeatureOverrides[feature] = maturityOverride;
			return new ApplicationFlaggedFeatures(context);
		}

		/// <summary>
		/// Each row gives the expected state of a DEV-level, an ALPHA-level and a release-level
		/// flag. DEV turns on all three, ALPHA the last two and PROD only the last. Lowercase "dev"
		/// does not match, so it falls back to PROD.
		/// </summary>
		[Theory]
		[InlineData("DEV", true, true, true)]
		[InlineData("ALPHA", false, true, true)]
		[InlineData("PROD", false, false, true)]
		[InlineData("dev", false, false, true)] // unreadable mode counts as PROD
		public void RunningModeDecidesByDeclaredMaturity(string mode, bool dev, bool alpha, bool prod)
		{
			var features = Features(mode);
			Assert.Equal(dev, features.F14416_NewWebUIExt);
			Assert.Equal(alpha, features.AnalyticsForFTSLanguagesOfVault);
			Assert.Equal(prod, features.AllowDeselectClass);
		}

		[Fact]
		public void ServerOverrideTakesPrecedence()
		{
			// An override wins in both directions, turning flags off as well as on.
			// SensitiveLogMessages stays off under DEV unless it is overridden to DEV, and an
			// unrecognised value like "sometimes" leaves it off.
			Assert.False(Features("DEV", "AllowDeselectClass", "OFF").AllowDeselectClass);
			Assert.True(Features("PROD", "F14416_NewWebUIExt", "PROD").F14416_NewWebUIExt);
			Assert.False(Features("DEV").SensitiveLogMessages);
			Assert.True(Features("DEV", "SensitiveLogMessages", "DEV").SensitiveLogMessages);
			Assert.False(Features("DEV", "SensitiveLogMessages", "sometimes").SensitiveLogMessages);
		}

		[Fact]
		public void MissingContextBehavesAsRelease()
		{
			// With no context, the release-level flag is on and the ALPHA-level flag is off.
			var features = new ApplicationFlaggedFeatures(null);
			Assert.True(features.AllowDeselectClass);
			Assert.False(features.AnalyticsForFTSLanguagesOfVault);
		}
	}
}
