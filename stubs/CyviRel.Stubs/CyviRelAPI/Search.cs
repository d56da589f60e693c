// Stand-in for the server's vault API (search conditions and values): conditions are evaluated
// for real by the in-memory vault in Vault.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CyviRelAPI
{
	public enum MFDataType
	{
		MFDatatypeText = 1,
		MFDatatypeInteger = 2,
		MFDatatypeTimestamp = 7,
		MFDatatypeBoolean = 8,
		MFDatatypeLookup = 9,
		MFDatatypeMultiSelectLookup = 10
	}

	public enum MFConditionType
	{
		MFConditionTypeEqual = 1,
		MFConditionTypeGreaterThanOrEqual = 6,
		MFConditionTypeStartsWithAtWordBoundary = 16
	}

	public enum MFParentChildBehavior
	{
		MFParentChildBehaviorNone
	}

	public enum MFValueListItemPropertyDef
	{
		MFValueListItemPropertyDefName = 3
	}

	public enum MFStatusType
	{
		MFStatusTypeObjectID = 6
	}

	public enum MFExternalDBRefreshType
	{
		MFExternalDBRefreshTypeNone
	}

	[Flags]
	public enum MFSearchFlags
	{
		MFSearchFlagDisableRelevancyRanking = 32
	}

	/// <summary>
	/// Built-in property definitions that the vault answers for its items and objects.
	/// </summary>
	public enum MFBuiltInPropertyDef
	{
		MFBuiltInPropertyDefDeleted = 5,
		MFBuiltInPropertyDefLastModified = 21
	}

	internal enum ExpressionKind
	{
		Property,
		ValueListItemName,
		ObjectIdSegment,
		ObjectId
	}

	/// <summary>
	/// What a condition looks at.
	/// </summary>
	public class Expression
	{
		internal ExpressionKind Kind { get; private set; }

		internal int Id { get; private set; }

		public void SetPropertyValueExpression(int propertyDef, MFParentChildBehavior behavior, object dataFunction)
		{
			Kind = ExpressionKind.Property;
			Id = propertyDef;
		}

		public void SetValueListItemExpression(MFValueListItemPropertyDef propertyDef, MFParentChildBehavior behavior, object dataFunction)
		{
			Kind = ExpressionKind.ValueListItemName;
		}

		public void SetObjectIDSegmentExpression(int segmentSize)
		{
			Kind = ExpressionKind.ObjectIdSegment;
			Id = segmentSize;
		}

		public void SetStatusValueExpression(MFStatusType statusType, object dataFunction)
		{
			Kind = ExpressionKind.ObjectId;
		}
	}

	public class Lookup
	{
		public int Item { get; set; }
	}

	public class Lookups : List<Lookup>
	{
	}

	public class TypedValue
	{
		public MFDataType DataType { get; private set; }

		public object Value { get; private set; }

		public void SetValue(MFDataType dataType, object value)
		{
			DataType = dataType;
			Value = value;
		}

		public Lookups GetValueAsLookups()
		{
			var lookups = new Lookups();
			lookups.AddRange(((IEnumerable<int>)Value).Select(id => new Lookup { Item = id }));
			return lookups;
		}
	}

	public class SearchCondition
	{
		public MFConditionType ConditionType { get; set; }

		public Expression Expression { get; } = new Expression();

		public TypedValue TypedValue { get; } = new TypedValue();

		/// <summary>
		/// Compares the value that the expression gave with the condition's value.
		/// </summary>
		internal bool IsMetBy(object actual)
		{
			var expected = TypedValue.Value;
			switch (ConditionType)
			{
				case MFConditionType.MFConditionTypeEqual:
					return Equals(actual, Convert.ChangeType(expected, actual.GetType()));
				case MFConditionType.MFConditionTypeGreaterThanOrEqual:
					return Comparer.Default.Compare(actual, Convert.ChangeType(expected, actual.GetType())) >= 0;
				case MFConditionType.MFConditionTypeStartsWithAtWordBoundary:
					var text = (string)actual;
					var query = (string)expected;
					for (var i = 0; i <= text.Length - query.Length; i++)
					{
						if ((i == 0 || !char.IsLetterOrDigit(text[i - 1])) &&
							string.Compare(text, i, query, 0, query.Length, StringComparison.OrdinalIgnoreCase) == 0)
							return true;
					}
					return false;
			}
			throw new NotSupportedException("Condition type " + ConditionType);
		}
	}

	public class SearchConditionClass : SearchCondition
	{
	}

	public class SearchConditions : IEnumerable<SearchCondition>
	{
		private readonly List<SearchCondition> conditions = new List<SearchCondition>();

		/// <summary>
		/// Adds a condition at a 1-based index; -1 adds it last.
		/// </summary>
		public void Add(int index, SearchCondition condition)
		{
			conditions.Insert(index == -1 ? conditions.Count : index - 1, condition);
		}

		public SearchConditions Clone()
		{
			var clone = new SearchConditions();
			clone.conditions.AddRange(conditions);
			return clone;
		}

		public IEnumerator<SearchCondition> GetEnumerator()
		{
			return conditions.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
