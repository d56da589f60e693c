/*
 * Picks one display text for each entity annotation from the text variants of its occurrences. The
 * constructor keeps the suggestion declarations and a per-term history of known texts, and
 * ReviseAnnotationLabel reads both for every annotation. A known history text wins first.
 * Otherwise, for organization annotations or annotations with more than one distinct text, the
 * value lists behind the lookup properties mapped to the annotation's type are searched in the
 * vault. An exact name match is taken first, then an organization name that adds only a suffix,
 * and last the highest-confidence occurrence text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyviRel.Extensibility.Applications;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Organization;
using CyviRelAPI;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol
{
    internal class AnnotationLabeler
    {
        private IEnumerable<MetadataSuggestionDeclaration> suggestionDeclarations;
        /// <summary>
        /// Known texts keyed by term; looked up with the annotation type, so keys must use the same
        /// form as FilterableEntityAnnotation.Type.
        /// </summary>
        private IDictionary<string, IEnumerable<string>> historyByTerm;

        internal AnnotationLabeler(IntelligenceServiceDeclaration declaration,
            IDictionary<string, IEnumerable<string>> historyByTerm)
        {
            suggestionDeclarations = declaration.Suggestions;
            this.historyByTerm = historyByTerm;
        }

        /// <summary>
        /// Rewrites annotation.Text in place for each annotation and returns nothing. Only
        /// declarations whose term is in extractedTerms feed the type-to-property-definition map,
        /// so a term absent from that set never triggers a vault search.
        /// </summary>
        internal void ReviseAnnotationLabel(IEnumerable<FilterableEntityAnnotation> annotations,
            IOperationContext operationContext, MetadataRequest request, ISet<string> extractedTerms)
        {
            Vault vault = operationContext.TransactionVault;
            Dictionary<string, HashSet<int>> propertyDefIdsByTerm =
                Utils.GetPropertyDefIdsByTerm(suggestionDeclarations.Where(x => extractedTerms.Contains(x.Term)));
            foreach (FilterableEntityAnnotation annotation in annotations)
            {
                var occurrences = new List<EntityAnnotationOccurrence>(annotation.Occurrences);
                // Sorting by descending confidence makes the history scan try stronger texts first
                // and makes the first entry of distinctOccurrences the strongest text, e.g.
                // confidences 0.9 "Acme", 0.7 "Acme", 0.5 "Acme Ltd" give distinct texts "Acme"
                // then "Acme Ltd".
                occurrences.Sort((a, b) => b.Confidence.CompareTo(a.Confidence));
                List<EntityAnnotationOccurrence> distinctOccurrences = new List<EntityAnnotationOccurrence>();
                HashSet<string> distinctText = new HashSet<string>();
                bool derivedFromHistory = false;
                foreach (EntityAnnotationOccurrence occurrence in occurrences)
                {
                    // A history hit ends the scan at once, so distinctOccurrences is left partial,
                    // but it is not read again because derivedFromHistory is set.
                    if (historyByTerm.ContainsKey(annotation.Type) &&
                        historyByTerm[annotation.Type].Contains(occurrence.Text))
                    {
                        annotation.Text = occurrence.Text;
                        derivedFromHistory = true;
                        break;
                    }

                    if (!distinctText.Contains(occurrence.Text))
                    {
                        distinctText.Add(occurrence.Text);
                        distinctOccurrences.Add(occurrence);
                    }
                }

                bool isOrganizationAnnotation =
                    Utils.NormalizeTerm(annotation.Type) == IdolIntelligenceProvider.KnownEntityType.Organization;
                // A non-organization annotation with a single distinct text keeps its current Text
                // unchanged.
                if (!derivedFromHistory && (isOrganizationAnnotation || distinctOccurrences.Count > 1))
                {
                    bool matched = false;
                    HashSet<string> matching = new HashSet<string>();
                    HashSet<int> propertyDefIds;
                    // When the type has no mapped property definitions the search is skipped and
                    // the fallback below picks the text.
                    if (propertyDefIdsByTerm.TryGetValue(annotation.Type, out propertyDefIds))
                    {
                        foreach (int propertyDefId in propertyDefIds)
                        {
                            PropertyDef propertyDef;
                            if (TryGetPropertyDef(vault, propertyDefId, out propertyDef))
                            {
                                // Only lookup and multi-select lookup properties carry a value
                                // list that can be searched.
                                if (propertyDef.DataType == MFDataType.MFDatatypeLookup ||
                                    propertyDef.DataType == MFDataType.MFDatatypeMultiSelectLookup)
                                {
                                    foreach (EntityAnnotationOccurrence occurrence in distinctOccurrences)
                                    {
                                        foreach (string valueListItem in FindValueListMatchesFromVault(vault,
                                                     propertyDef.ValueList, occurrence.Text))
                                        {
                                            // An exact case-insensitive match wins immediately and
                                            // takes the vault's spelling, e.g. occurrence "acme
                                            // ltd" becomes item "ACME Ltd".
                                            if (string.Equals(occurrence.Text, valueListItem,
                                                    StringComparison.OrdinalIgnoreCase))
                                            {
                                                annotation.Text = valueListItem;
                                                matched = true;
                                                break;
                                            }
                                            // The item name starts with the occurrence text, so
                                            // the remainder is what the vault name adds, e.g.
                                            // "Acme" against "Acme Ltd" leaves "Ltd", which is
                                            // kept as a candidate if IsSuffix accepts it.
                                            if (isOrganizationAnnotation &&
                                                OrganizationKeywordUtils.IsSuffix(valueListItem.Substring(occurrence.Text.Length).Trim(), false))
                                            {
                                                matching.Add(valueListItem);
                                            }
                                        }

                                        // Passes an exact match out of the occurrence loop, and
                                        // the check below passes it out of the property loop, so
                                        // the first exact match stops all searching.
                                        if (matched)
                                        {
                                            break;
                                        }
                                    }

                                    if (matched)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (!matched)
                    {
                        // The suffix candidates are a HashSet, so which one is taken follows its
                        // enumeration order. Without candidates, the highest-confidence distinct
                        // text is used.
                        annotation.Text = matching.Count > 0
                            ? matching.First()
                            : distinctOccurrences.First().Text;
                    }
                }
            }
        }

        /// <summary>
        /// Scans every property definition in the vault for the ID. The scan runs once for each
        /// mapped definition of each annotation that reaches the search.
        /// </summary>
        private bool TryGetPropertyDef(Vault vault, int propertyId, out PropertyDef propertyDef)
        {
            foreach (PropertyDef searchedPropertyDef in vault.PropertyDefOperations.GetPropertyDefs())
            {
                if (searchedPropertyDef.ID == propertyId)
                {
                    propertyDef = searchedPropertyDef;
                    return true;
                }
            }

            propertyDef = null;
            return false;
        }

        /// <summary>
        /// Returns the names of items in the value list that are not deleted and whose name starts
        /// with queryString at a word boundary. Both conditions are added to the same set, so an
        /// item must meet both. Names come back in the order the search returns them.
        /// </summary>
        private List<string> FindValueListMatchesFromVault(Vault vault, int valueListId, string queryString)
        {
            SearchConditions conditions = new SearchConditions();
            SearchCondition deletedCondition = new SearchCondition();
            deletedCondition.ConditionType = MFConditionType.MFConditionTypeEqual;
            // The deleted property is set to false, so only items that are not marked deleted are
            // returned.
            deletedCondition.Expression.SetPropertyValueExpression((int)MFBuiltInPropertyDef.MFBuiltInPropertyDefDeleted, MFParentChildBehavior.MFParentChildBehaviorNone, null);
            deletedCondition.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, false);
            conditions.Add(-1, deletedCondition);
            
            // Search by label
            SearchCondition lookupVLINameCondition = new SearchCondition();
            lookupVLINameCondition.ConditionType = MFConditionType.MFConditionTypeStartsWithAtWordBoundary;
            lookupVLINameCondition.Expression.SetValueListItemExpression(MFValueListItemPropertyDef.MFValueListItemPropertyDefName, MFParentChildBehavior.MFParentChildBehaviorNone, null); 
            lookupVLINameCondition.TypedValue.SetValue(MFDataType.MFDatatypeText, queryString);
            conditions.Add(-1, lookupVLINameCondition);

            // No external database refresh is requested, so items come from the vault's current
            // data.
            ValueListItemSearchResults items = vault.ValueListItemOperations.SearchForValueListItemsEx(
                    valueListId,
                    conditions,
                    false,
                    MFExternalDBRefreshType.MFExternalDBRefreshTypeNone,
                    true);
            List<string> matchingNames = new List<string>();
            foreach (ValueListItem item in items)
            {
                matchingNames.Add(item.Name);
            }

            return matchingNames;
        }
    }
}
