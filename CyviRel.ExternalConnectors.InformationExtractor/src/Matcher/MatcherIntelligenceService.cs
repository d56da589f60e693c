/*
 * Registers the matcher as an application extension service with a fixed name, GUID, instance ID
 * and default configuration. Construct creates a provider for each configuration and keeps the
 * newest one in activeProviderCanBeNull. The dashboard reads that provider and
 * NotifyProviderDisposed clears it, so the dashboard shows the no-provider notice whenever the
 * field is null. GetTerminology exposes every vault value list as a term. Custom validation warns
 * about declarations whose term GUID names no value list, or where minDaysSinceUsage cannot rely
 * on searchable property definitions.
 */
using CyviRel.Extensibility;
using CyviRel.Extensibility.Applications;
using CyviRel.Extensibility.Framework.Applications;
using CyviRel.Extensibility.Framework.IntelligenceServices;
using CyviRel.Extensibility.Framework.Terminologies;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.Extensibility.Terminologies;
using CyviRel.ExternalConnectors.InformationExtractor.Matcher.Dashboard;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Matcher;
using CyviRel.VAF.Configuration;
using CyviRelAPI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;

namespace CyviRel.ExternalConnectors.InformationExtractor.Matcher
{
	public partial class MatcherIntelligenceService :
		ApplicationExtensionService<MatcherIntelligenceProvider, MatcherConfiguration>,
		IInformationExtractorService
	{
		public override string Name
		{
			get { return "M-Files Matcher"; }
		}

		public override Guid Guid
		{
			get { return new Guid("BDFE4054-C64E-48FF-AD67-FE6D759F38A2"); }
		}

		protected override string ExtensionInstanceId { get; } = "MF_INFO_EXTRACTOR_MATCHER";

		public MatcherIntelligenceService(IOperationContext operationContext, VaultApplication vaultApplication)
			: base(operationContext, vaultApplication)
		{
		}

		public override string GetDefaultConfigurationString(IOperationContext operationContext, string instance)
		{
			return MatcherConfiguration.GetDefaultConfiguration();
		}

		/// <summary>
		/// Passes the current provider, which may be null, and a fixed description; no warning is
		/// shown.
		/// </summary>
		public override string GetDashboardContent(IOperationContext operationContext, string instance)
		{
			return MatcherDashboardGenerator.CreateInstanceDashboard(
				activeProviderCanBeNull,
				"This intelligence service generates metadata suggestions by matching fragments of text found in the document with the value list values contained in the vault metadata. The suggestions may include, for instance, company names, projects, and users. A typical configuration is based on the idea of mapping terms extracted by the service, such as \"Customer\", to the names of value lists and properties found in the vault, such as \"Customer\" or \"Company\".",
				"").ToString();
		}

		public override IIntelligenceProvider Construct(
			string instanceName,
			IntelligenceServiceConfiguration<MatcherConfiguration> config,
			bool hasConfigurationErrors)
		{
			// A newly built provider replaces any earlier one as the provider the dashboard
			// reports on.
			activeProviderCanBeNull = new MatcherIntelligenceProvider(this, instanceName, config, ApplicationContext, hasConfigurationErrors);
			return activeProviderCanBeNull;
		}

		public CyviRel.Extensibility.Framework.Terminologies.TerminologyRaw Terminology { get; internal set; }

		public override ITerminology GetTerminology(
			IOperationContext operationContext,
			string providerId)
		{
			// We need to create a new terminology just to get a consistent answer.
			var newTerminology = new TerminologyRaw(null);
			var terminologyValueLists = new List<Term>();
			// Each value list becomes a root type term carrying its object type GUID and singular
			// name.
			var valueLists = operationContext.TransactionVault.ValueListOperations.GetValueListsAdmin();
			foreach (ObjTypeAdmin valueList in valueLists)
			{
				terminologyValueLists.Add(new Term(valueList.ObjectType.GUID, name: valueList.ObjectType.NameSingular));
			}

			// Add as terms.
			newTerminology.Thesaurus.AddRootTermsAsTypes(terminologyValueLists.ToArray());
			
			// Return.
			return newTerminology;
		}

		/// <summary>
		/// Clears the field only when the disposed provider is still the active one, so disposing
		/// an older provider after a newer one was constructed leaves the newer one in place.
		/// </summary>
		internal void NotifyProviderDisposed(MatcherIntelligenceProvider provider)
		{
			if (activeProviderCanBeNull == provider)
				activeProviderCanBeNull = null;
		}

		/// <summary>
		/// An iterator, so the helper is created and initialized only when the caller enumerates
		/// the findings. A MinDaysSinceUsage of zero or less turns off the searchability checks.
		/// </summary>
		public override IEnumerable<ValidationFinding> RunCustomValidation(
			IOperationContext operationContext,
			string instance,
			IntelligenceServiceConfiguration<MatcherConfiguration> newConfiguration)
		{
			bool ageValidationEnabled = newConfiguration.CustomConfiguration.MinDaysSinceUsage > 0;
			Vault vault = operationContext.TransactionVault;
			MatcherHelper helper = new MatcherHelper(vault);
			helper.Init();
			foreach (MetadataSuggestionDeclaration suggestionDeclaration in newConfiguration.Declaration.Suggestions)
			{
				ValidationFinding finding;
				if (ValidateSuggestionDeclaration(suggestionDeclaration, vault, helper, ageValidationEnabled, out finding))
					yield return finding;
			}
		}

		/// <summary>
		/// Returns true with at most one warning for a declaration, and false with a null finding
		/// otherwise. A declaration with an empty term yields nothing. An unknown term GUID is
		/// reported even when age validation is off, because it is checked before the flag.
		/// </summary>
		private bool ValidateSuggestionDeclaration(
			MetadataSuggestionDeclaration suggestionDeclaration,
			Vault vault,
			MatcherHelper helper,
			bool ageValidationEnabled,
			out ValidationFinding finding)
		{
			string message = null;
			if (!string.IsNullOrEmpty(suggestionDeclaration.Term))
			{
				int valueListId = vault.ValueListOperations.GetValueListIDByGUID(suggestionDeclaration.Term);
				if (valueListId == -1)
				{
					message = "Invalid term GUID: " + suggestionDeclaration.Term;
					finding = new ValidationFinding(ValidationFindingType.Warning, suggestionDeclaration.Term, message);
					return true;
				}

				string valueListName = vault.ValueListOperations.GetValueList(valueListId).NameSingular;
				// A missing property definition ID becomes -1, which skips the searchability check
				// in SpecificProperty mode.
				int propertyDefId = suggestionDeclaration.PropertyDefId ?? -1;
				if (!ageValidationEnabled)
				{
					finding = null;
					return false;
				}

				// Modes other than the two handled here leave the message empty, so no finding is
				// produced.
				switch (suggestionDeclaration.Mode)
				{
					case TermMode.SpecificProperty:
						if (propertyDefId > -1 && !helper.IsPropertyDefSearchable(propertyDefId))
						{
							message = "minDaysSinceUsage configuration option will be ignored for \"" + valueListName +
								" (Specific property)\" because property " +
								string.Format("definition (ID: {0}) is not searchable.", propertyDefId);
						}
						break;

					case TermMode.AnyProperty:
						switch (helper.GetValueListSearchableStatus(valueListId))
						{
							// Any other searchable status leaves the message empty and produces no
							// finding.
							case MatcherHelper.ValueListSearchableStatus.None:
								message = "minDaysSinceUsage configuration option will be ignored for \"" + valueListName +
									" (Any property)\" because no property definitions associated with the value list are searchable.";
								break;
							case MatcherHelper.ValueListSearchableStatus.Partial:
								message = "minDaysSinceUsage configuration option may not work as expected for \"" + valueListName +
									" (Any property)\" because some property definitions associated with the value list are not searchable.";
								break;
						}
						break;
				}
			}

			if (string.IsNullOrEmpty(message))
			{
				finding = null;
				return false;
			}

			finding = new ValidationFinding(ValidationFindingType.Warning, suggestionDeclaration.Term, message);
			return true;
		}

		public void StartService()
		{
		}

		public void RequestStop()
		{
		}

		public void WaitForStop()
		{
		}
	}

	/// <summary>
	/// Simple term id with the value list item id and value list id.
	/// </summary>
	class TermId
	{
		public TermId()
		{
		}
		public TermId(int valueListItemId, int valueListId)
		{
			this.ValueListItemId = valueListItemId;
			this.ValueListId = valueListId;
		}
		public int ValueListItemId { get; set; }
		public int ValueListId { get; set; }
	}
}
