/*
 * Indexes the vault's property definitions by the value list they use, answers which of them allow
 * searching objects, and runs object searches that may span more than one page. Init must run
 * before the other query methods, because it builds both lookup collections. FindAll tries one
 * search first. When the server reports more results, it switches to SegmentedSearch, which walks
 * object-ID segments in order, each on a clone of the caller's conditions. The walk stops at an
 * empty segment only once no matching object exists at or above that segment's start ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyviRelAPI;

namespace CyviRel.ExternalConnectors.InformationExtractor.Matcher
{
    public class MatcherHelper
    {
        /// <summary>
        /// None covers both a list whose property defs are all unsearchable and a list no property
        /// def uses; Partial means some but not all are unsearchable.
        /// </summary>
        public enum ValueListSearchableStatus
        {
            None = 0,
            Full = 1,
            Partial = 2
        }

        Dictionary<Int32, HashSet<Int32>> propertyDefIdsByValueListIds;
        /// <summary>
        /// Only property defs that have a value list are recorded, so IsPropertyDefSearchable
        /// returns true for any def without one, and for unknown IDs.
        /// </summary>
        HashSet<Int32> notSearchablePropertyDefIds;
        private Vault Vault { get; set; }

        public MatcherHelper(Vault vault)
        {
            Vault = vault;
        }

        public void Init()
        {
            var allPropertyDefs = Vault.PropertyDefOperations.GetPropertyDefsAdmin();
            propertyDefIdsByValueListIds = new Dictionary<Int32, HashSet<Int32>>();
            notSearchablePropertyDefIds = new HashSet<Int32>();
            foreach (PropertyDefAdmin propertyDef in allPropertyDefs)
            {
                Int32 valueListId = propertyDef.PropertyDef.ValueList;
                // Property defs with a value list ID of 0 or less are left out of both
                // collections.
                if (valueListId > 0)
                {
                    if(!propertyDefIdsByValueListIds.ContainsKey(valueListId))
                    {
                        propertyDefIdsByValueListIds[valueListId] = new HashSet<Int32>();
                    }

                    propertyDefIdsByValueListIds[valueListId].Add(propertyDef.PropertyDef.ID);

                    if(!propertyDef.PropertyDef.ObjectsSearchableByThisProperty)
                    {
                        notSearchablePropertyDefIds.Add(propertyDef.PropertyDef.ID);
                    }
                }
            }
        }

        public bool IsPropertyDefSearchable(Int32 propertyDefId)
        {
            return !notSearchablePropertyDefIds.Contains(propertyDefId);
        }

        /// <summary>
        /// Returns null, not an empty set, when no property def uses the list. Otherwise it returns
        /// a new set, so callers can change it without touching the index. Example: list 5 used by
        /// defs {10, 11} with 11 unsearchable gives {10}.
        /// </summary>
        public HashSet<Int32> GetSearchablePropertyDefIds(Int32 valueListId)
        {
            HashSet<Int32> searchablePropertyDefIds = null;
            HashSet<Int32> vlPropertyDefIds = null;
            if (propertyDefIdsByValueListIds.TryGetValue(valueListId, out vlPropertyDefIds))
            {
                searchablePropertyDefIds = new HashSet<int>();
                searchablePropertyDefIds.UnionWith(vlPropertyDefIds);
                searchablePropertyDefIds.ExceptWith(notSearchablePropertyDefIds);
            }

            return searchablePropertyDefIds;
        }

        public ValueListSearchableStatus GetValueListSearchableStatus(Int32 valueListId)
        {
            HashSet<Int32> vlPropertyDefIds = null;
            if (propertyDefIdsByValueListIds.TryGetValue(valueListId, out vlPropertyDefIds))
            {
                // Example: defs {10, 11} with only 11 unsearchable gives a count of 1 of 2, so
                // Partial. If both are unsearchable the result is None, and if neither is, Full.
                // Index sets are never empty, because each one is created alongside an Add.
                int notSearchableCount = vlPropertyDefIds.Count(id => notSearchablePropertyDefIds.Contains(id));
                if (notSearchableCount == vlPropertyDefIds.Count)
                {
                    return ValueListSearchableStatus.None;
                }
                else if(notSearchableCount > 0)
                {
                    return ValueListSearchableStatus.Partial;
                }
                else
                {
                    return ValueListSearchableStatus.Full;
                }
            }

            return ValueListSearchableStatus.None;
        }

        /// <summary>
        /// Iterator method, so no search runs until enumeration starts. segmentSize is also the
        /// page size of the first search. If that search reports MoreResults, its rows are not
        /// yielded; every object is fetched again segment by segment instead.
        /// </summary>
        public IEnumerable<ObjectVersion> FindAll(SearchConditions conditions, uint segmentSize = 1000)
        {
            var searchResults = Vault.ObjectSearchOperations.SearchForObjectsByConditionsEx(conditions, MFSearchFlags.MFSearchFlagDisableRelevancyRanking, false, Convert.ToInt32(segmentSize), 60);

            if (!searchResults.MoreResults)
            {
                foreach (ObjectVersion objVer in searchResults)
                    yield return objVer;
            }
            else
            {
                var segmentedResults = SegmentedSearch(conditions, segmentSize);
                foreach (var segment in segmentedResults)
                {
                    foreach (ObjectVersion objVer in segment)
                        yield return objVer;
                }
            }
        }

        private IEnumerable<ObjectSearchResults> SegmentedSearch(SearchConditions conditions, uint segmentSize = 1000, uint startSegment = 0)
        {
            uint currentSegment = startSegment;

            while (true)
            {
                ObjectSearchResults segmentResults = GetResultsForSegment(conditions, segmentSize, currentSegment);

                // An empty segment does not end the walk, because object IDs can have gaps.
                // Example: with size 1000, an empty segment 3 triggers a check for matches with ID
                // ≥ 3000, and any hit moves on to segment 4.
                if (segmentResults.Count > 0)
                    yield return segmentResults;
                else
                {
                    if (!MoreSegmentsExist(conditions, segmentSize, currentSegment))
                        break;
                }

                currentSegment++;
            }
        }

        private SearchConditions MakeSegmentConditions(SearchConditions originalConditions, uint segmentSize, uint currentSegment)
        {
            // Cloning keeps the caller's conditions unchanged, so each segment adds only its own
            // ID condition.
            SearchConditions newConditions = originalConditions.Clone();
            newConditions.Add(-1, ObjectIdSegment(currentSegment, segmentSize));
            return newConditions;
        }

        private bool MoreSegmentsExist(SearchConditions originalConditions, uint segmentSize, uint currentSegment)
        {
            SearchConditions conditions = originalConditions.Clone();
            // Segment n is taken to start at object ID n × segmentSize.
            conditions.Add(-1, MinObjectId((int)(currentSegment * segmentSize)));
            // A page size of 1 is enough, since only whether any match exists is checked.
            return Vault.ObjectSearchOperations.SearchForObjectsByConditionsEx(conditions, MFSearchFlags.MFSearchFlagDisableRelevancyRanking, false, 1, 60).Count != 0;
        }

        private ObjectSearchResults GetResultsForSegment(SearchConditions conditions, uint segmentSize, uint segment)
        {
            SearchConditions segmentConditions = MakeSegmentConditions(conditions, segmentSize, segment);
            return Vault.ObjectSearchOperations.SearchForObjectsByConditionsEx(segmentConditions, MFSearchFlags.MFSearchFlagDisableRelevancyRanking, false, (int)segmentSize, 60);
        }


        private SearchCondition ObjectIdSegment(uint segment, uint segmentSize)
        {
            var sc = new SearchConditionClass();
            sc.ConditionType = MFConditionType.MFConditionTypeEqual;
            // The segment size goes into the expression and the segment number into the compared
            // value, so the condition picks out one segment.
            sc.Expression.SetObjectIDSegmentExpression((int)segmentSize);
            sc.TypedValue.SetValue(MFDataType.MFDatatypeInteger, (int)segment);
            return sc;
        }


        private SearchCondition MinObjectId(int objId)
        {
            var sc = new SearchConditionClass();
            sc.ConditionType = MFConditionType.MFConditionTypeGreaterThanOrEqual;
            // Compares the object's ID status value against objId using greater-or-equal.
            sc.Expression.SetStatusValueExpression(MFStatusType.MFStatusTypeObjectID, null);
            sc.TypedValue.SetValue(MFDataType.MFDatatypeInteger, objId);
            return sc;
        }
    }
}
