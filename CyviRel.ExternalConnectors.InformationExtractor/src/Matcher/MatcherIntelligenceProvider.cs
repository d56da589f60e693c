using CyviRel.Extensibility.Applications;
using CyviRel.Extensibility.Framework.IntelligenceServices;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.ExternalConnectors.InformationExtractor.Matcher.Dashboard;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Matcher;
using CyviRel.SimpleLog;
using CyviRelAPI;
using Ganss.Text;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CyviRel.ExternalConnectors.InformationExtractor.Matcher
{
	/// <summary>
	/// Suggests the value list items whose names a document's text holds. The names of the items
	/// that are not deleted, of each value list that a declared term names (by its GUID), go into
	/// one Aho-Corasick matcher. A name counts when it stands in the text as a whole word, in any
	/// case; each item found is suggested once, under its value list's term. The matcher is built
	/// again on the configured interval; as the provider only gets a vault with a request, a build
	/// that is due runs when a request comes, before it is answered.
	/// </summary>
	public class MatcherIntelligenceProvider : IIntelligenceProvider, IMatcherDashboardDataProvider, IDisposable
	{
		/// <summary>
		/// A name found as a whole word is taken as a sure match.
		/// </summary>
		private const double MatchConfidence = 1.0;

		private readonly MatcherIntelligenceService service;
		private readonly IntelligenceServiceConfiguration<MatcherConfiguration> configuration;
		private readonly bool hasConfigurationErrors;
		private readonly ProviderLog log;
		private readonly object buildLock = new object();
		private volatile AhoCorasickState state;

		public MatcherIntelligenceProvider(
			MatcherIntelligenceService service,
			string instanceName,
			IntelligenceServiceConfiguration<MatcherConfiguration> config,
			IApplicationContext applicationContext,
			bool hasConfigurationErrors)
		{
			this.service = service;
			configuration = config;
			this.hasConfigurationErrors = hasConfigurationErrors;
			log = new ProviderLog(CustomConfiguration.LoggingConfiguration, DashboardData);
			DashboardData.LogFile = log.LogFile;
			log.AddMsg("Matcher provider " + instanceName + " created.", VerbosityOptions.Information);
		}

		public MatcherDashboardData DashboardData { get; } = new MatcherDashboardData();

		public MatcherConfiguration CustomConfiguration => configuration.CustomConfiguration;

		public MetadataResult ExtractMetadata(IOperationContext operationContext, MetadataRequest request)
		{
			var result = new MetadataResult();
			if (hasConfigurationErrors)
			{
				log.AddMsg("The configuration has errors: no suggestions.", VerbosityOptions.Warning);
				return result;
			}

			var watch = Stopwatch.StartNew();
			BuildIfDue(operationContext.TransactionVault);
			var current = state;
			var text = request.Text ?? "";
			// One TermId per item in a state, so the set of those already suggested compares them by reference.
			var suggested = new HashSet<TermId>();
			foreach (var match in current.Matcher.Search(text))
			{
				if (!IsWholeWord(text, match.Index, match.Word.Length))
					continue;
				foreach (var termId in current.TermIdsByTerms[match.Word])
				{
					if (suggested.Add(termId))
						result.Suggestions.Add(new MetadataSuggestion(current.ValueListGUIDsByValueListIDs[termId.ValueListId], match.Word, MatchConfidence, termId.ValueListItemId));
				}
			}
			DashboardData.AddTask(watch.Elapsed);
			log.AddMsg(result.Suggestions.Count + " suggestions for " + request.FilePath, VerbosityOptions.Debug);
			return result;
		}

		public void Dispose()
		{
			service.NotifyProviderDisposed(this);
		}

		private static bool IsWholeWord(string text, int index, int length)
		{
			return (index == 0 || !char.IsLetterOrDigit(text[index - 1])) &&
				(index + length == text.Length || !char.IsLetterOrDigit(text[index + length]));
		}

		private void BuildIfDue(Vault vault)
		{
			lock (buildLock)
			{
				if (state == null || DateTime.Now >= DashboardData.ScheduledBuildTime)
					Build(vault);
			}
		}

		/// <summary>
		/// Builds a new state while the current one stays shown; the dashboard shows the new one as the
		/// next state until it replaces the current one.
		/// </summary>
		private void Build(Vault vault)
		{
			var stateData = new MatcherStateDashboardData { BuildStart = DateTime.Now };
			DashboardData.NextState = stateData;
			try
			{
				var helper = new MatcherHelper(vault);
				helper.Init();
				var usedItemIdsByPropertyDefIds = CustomConfiguration.MinDaysSinceUsage > 0 ? FindUsedItemIds(helper, vault) : null;
				var termIdsByTerms = new Dictionary<string, List<TermId>>();
				var valueListGUIDsByValueListIDs = new Dictionary<int, string>();
				var matcher = new AhoCorasick(true);
				foreach (var declaration in configuration.Declaration.Suggestions)
				{
					int valueListId = vault.ValueListOperations.GetValueListIDByGUID(declaration.Term);
					if (valueListId == -1)
					{
						log.AddMsg("Invalid term GUID: " + declaration.Term, VerbosityOptions.Warning);
						continue;
					}
					if (valueListGUIDsByValueListIDs.ContainsKey(valueListId))
						continue;
					valueListGUIDsByValueListIDs[valueListId] = declaration.Term;

					var usedItemIds = UsedItemIdsOf(helper, valueListId, usedItemIdsByPropertyDefIds);
					foreach (ValueListItem item in FindItems(vault, valueListId))
					{
						if (usedItemIds != null && !usedItemIds.Contains(item.ID))
							continue;
						if (!termIdsByTerms.TryGetValue(item.Name, out var termIds))
						{
							if (termIdsByTerms.Count >= CustomConfiguration.PatternLimit)
							{
								stateData.LimitReached = true;
								continue;
							}
							termIdsByTerms[item.Name] = termIds = new List<TermId>();
							matcher.Add(item.Name);
						}
						termIds.Add(new TermId(item.ID, valueListId));
					}
				}

				state = new AhoCorasickState(termIdsByTerms, valueListGUIDsByValueListIDs, matcher);
				stateData.PatternCount = termIdsByTerms.Count;
				stateData.BuildEnd = DateTime.Now;
				DashboardData.CurrentState = stateData;
				DashboardData.ScheduledBuildTime = DateTime.Now.AddMinutes(CustomConfiguration.RebuildIntervalMinutes);
				log.AddMsg("Matcher built with " + stateData.PatternCount + " patterns" + (stateData.LimitReached ? " (limit reached)." : "."), VerbosityOptions.Information);
			}
			finally
			{
				DashboardData.NextState = null;
			}
		}

		private static IEnumerable<ValueListItem> FindItems(Vault vault, int valueListId)
		{
			var notDeleted = new SearchCondition { ConditionType = MFConditionType.MFConditionTypeEqual };
			notDeleted.Expression.SetPropertyValueExpression((int)MFBuiltInPropertyDef.MFBuiltInPropertyDefDeleted, MFParentChildBehavior.MFParentChildBehaviorNone, null);
			notDeleted.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, false);
			var conditions = new SearchConditions();
			conditions.Add(-1, notDeleted);
			return vault.ValueListItemOperations.SearchForValueListItemsEx(valueListId, conditions, false, MFExternalDBRefreshType.MFExternalDBRefreshTypeNone, true);
		}

		/// <summary>
		/// The items that objects modified within MinDaysSinceUsage days refer to, by lookup property.
		/// </summary>
		private Dictionary<int, HashSet<int>> FindUsedItemIds(MatcherHelper helper, Vault vault)
		{
			var modifiedSince = new SearchCondition { ConditionType = MFConditionType.MFConditionTypeGreaterThanOrEqual };
			modifiedSince.Expression.SetPropertyValueExpression((int)MFBuiltInPropertyDef.MFBuiltInPropertyDefLastModified, MFParentChildBehavior.MFParentChildBehaviorNone, null);
			modifiedSince.TypedValue.SetValue(MFDataType.MFDatatypeTimestamp, DateTime.Now.AddDays(-CustomConfiguration.MinDaysSinceUsage));
			var conditions = new SearchConditions();
			conditions.Add(-1, modifiedSince);

			var used = new Dictionary<int, HashSet<int>>();
			foreach (ObjectVersion objectVersion in helper.FindAll(conditions))
			{
				foreach (PropertyValue value in vault.ObjectPropertyOperations.GetProperties(objectVersion.ObjVer))
				{
					if (value.TypedValue.DataType != MFDataType.MFDatatypeLookup && value.TypedValue.DataType != MFDataType.MFDatatypeMultiSelectLookup)
						continue;
					if (!used.TryGetValue(value.PropertyDef, out var itemIds))
						used[value.PropertyDef] = itemIds = new HashSet<int>();
					itemIds.UnionWith(value.TypedValue.GetValueAsLookups().Select(lookup => lookup.Item));
				}
			}
			return used;
		}

		/// <summary>
		/// The value list's items in use through its searchable properties; null (every item counts)
		/// without MinDaysSinceUsage, or when no property of the list is searchable, as validation
		/// warns. The filter is per value list, whatever the declaration's mode.
		/// </summary>
		private HashSet<int> UsedItemIdsOf(MatcherHelper helper, int valueListId, Dictionary<int, HashSet<int>> usedItemIdsByPropertyDefIds)
		{
			if (usedItemIdsByPropertyDefIds == null)
				return null;
			var propertyDefIds = helper.GetSearchablePropertyDefIds(valueListId);
			if (propertyDefIds == null || propertyDefIds.Count == 0)
			{
				log.AddMsg("minDaysSinceUsage ignored for value list " + valueListId + ": no searchable property refers to it.", VerbosityOptions.Warning);
				return null;
			}
			return new HashSet<int>(propertyDefIds.Where(usedItemIdsByPropertyDefIds.ContainsKey).SelectMany(id => usedItemIdsByPropertyDefIds[id]));
		}
	}
}
