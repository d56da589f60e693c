// Stand-in for the server's vault API: an in-memory vault loaded from JSON (value lists with
// items, property definitions, and objects with lookup values and modification dates).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace CyviRelAPI
{
	public class ServerVersion
	{
		public string Display { get; set; }
	}

	public class ServerVaultCapabilities
	{
		public bool DetectTextLanguageSupported { get; set; } = true;
	}

	public class SessionInfo
	{
		public ServerVaultCapabilities ServerVaultCapabilities { get; set; } = new ServerVaultCapabilities();
	}

	public class PropertyDef
	{
		public int ID { get; set; }

		public MFDataType DataType { get; set; }

		public int ValueList { get; set; }

		public bool ObjectsSearchableByThisProperty { get; set; } = true;
	}

	public class PropertyDefAdmin
	{
		public PropertyDef PropertyDef { get; set; }
	}

	public class ObjType
	{
		public int ID { get; set; }

		public string GUID { get; set; }

		public string NameSingular { get; set; }
	}

	public class ObjTypeAdmin
	{
		public ObjType ObjectType { get; set; }
	}

	public class ValueListItem
	{
		public int ID { get; set; }

		public string Name { get; set; }

		public bool Deleted { get; set; }
	}

	public class ValueListItemSearchResults : List<ValueListItem>
	{
	}

	public class ObjVer
	{
		public int ID { get; set; }
	}

	public class ObjectVersion
	{
		public ObjVer ObjVer { get; set; }
	}

	public class ObjectSearchResults : List<ObjectVersion>
	{
		public bool MoreResults { get; set; }
	}

	public class PropertyValue
	{
		public int PropertyDef { get; set; }

		public TypedValue TypedValue { get; } = new TypedValue();
	}

	public class PropertyValues : List<PropertyValue>
	{
	}

	/// <summary>
	/// The vault's content as its JSON file holds it.
	/// </summary>
	internal class VaultData
	{
		internal class ValueList : ObjType
		{
			public List<ValueListItem> Items { get; set; } = new List<ValueListItem>();
		}

		internal class VaultObject
		{
			public int ID { get; set; }

			public DateTime LastModified { get; set; }

			/// <summary>
			/// Lookup values: property definition id to the ids of the items it refers to.
			/// </summary>
			public Dictionary<int, List<int>> Properties { get; set; } = new Dictionary<int, List<int>>();
		}

		public string ServerVersion { get; set; } = "1.0.0.0";

		public int UserId { get; set; } = 1;

		public List<ValueList> ValueLists { get; set; } = new List<ValueList>();

		public List<PropertyDef> PropertyDefs { get; set; } = new List<PropertyDef>();

		public List<VaultObject> Objects { get; set; } = new List<VaultObject>();
	}

	public class PropertyDefOperations
	{
		private readonly VaultData data;

		internal PropertyDefOperations(VaultData data)
		{
			this.data = data;
		}

		public List<PropertyDef> GetPropertyDefs()
		{
			return data.PropertyDefs.ToList();
		}

		public List<PropertyDefAdmin> GetPropertyDefsAdmin()
		{
			return data.PropertyDefs.Select(x => new PropertyDefAdmin { PropertyDef = x }).ToList();
		}
	}

	public class ValueListOperations
	{
		private readonly VaultData data;

		internal ValueListOperations(VaultData data)
		{
			this.data = data;
		}

		public List<ObjTypeAdmin> GetValueListsAdmin()
		{
			return data.ValueLists.Select(x => new ObjTypeAdmin { ObjectType = x }).ToList();
		}

		/// <summary>
		/// Returns -1 when no value list has the GUID.
		/// </summary>
		public int GetValueListIDByGUID(string guid)
		{
			return data.ValueLists.FirstOrDefault(x => string.Equals(x.GUID, guid, StringComparison.OrdinalIgnoreCase))?.ID ?? -1;
		}

		public ObjType GetValueList(int id)
		{
			return data.ValueLists.First(x => x.ID == id);
		}
	}

	public class ValueListItemOperations
	{
		private readonly VaultData data;

		internal ValueListItemOperations(VaultData data)
		{
			this.data = data;
		}

		/// <summary>
		/// Items of the value list that meet every condition: the deleted property and the name.
		/// </summary>
		public ValueListItemSearchResults SearchForValueListItemsEx(int valueList, SearchConditions conditions, bool updateFromServer, MFExternalDBRefreshType refreshType, bool replaceCurrentWithAll)
		{
			var results = new ValueListItemSearchResults();
			results.AddRange(data.ValueLists.First(x => x.ID == valueList).Items
				.Where(item => conditions.All(c => c.IsMetBy(ValueOf(c.Expression, item)))));
			return results;
		}

		private static object ValueOf(Expression expression, ValueListItem item)
		{
			if (expression.Kind == ExpressionKind.ValueListItemName)
				return item.Name;
			if (expression.Kind == ExpressionKind.Property && expression.Id == (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefDeleted)
				return item.Deleted;
			throw new NotSupportedException("Value list item search by " + expression.Kind);
		}
	}

	public class ObjectSearchOperations
	{
		private readonly VaultData data;

		internal ObjectSearchOperations(VaultData data)
		{
			this.data = data;
		}

		/// <summary>
		/// Objects that meet every condition, by ascending id, at most maxResults of them.
		/// </summary>
		public ObjectSearchResults SearchForObjectsByConditionsEx(SearchConditions conditions, MFSearchFlags searchFlags, bool sortResults, int maxResults, int searchTimeoutInSeconds)
		{
			var matches = data.Objects.Where(o => conditions.All(c => c.IsMetBy(ValueOf(c.Expression, o)))).OrderBy(o => o.ID).ToList();
			var results = new ObjectSearchResults { MoreResults = matches.Count > maxResults };
			results.AddRange(matches.Take(maxResults).Select(o => new ObjectVersion { ObjVer = new ObjVer { ID = o.ID } }));
			return results;
		}

		private static object ValueOf(Expression expression, VaultData.VaultObject o)
		{
			switch (expression.Kind)
			{
				case ExpressionKind.ObjectId:
					return o.ID;
				case ExpressionKind.ObjectIdSegment:
					return o.ID / expression.Id;
				case ExpressionKind.Property when expression.Id == (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefLastModified:
					return o.LastModified;
			}
			throw new NotSupportedException("Object search by " + expression.Kind);
		}
	}

	public class ObjectPropertyOperations
	{
		private readonly VaultData data;

		internal ObjectPropertyOperations(VaultData data)
		{
			this.data = data;
		}

		/// <summary>
		/// The object's lookup properties, each valued with the items it refers to.
		/// </summary>
		public PropertyValues GetProperties(ObjVer objVer)
		{
			var values = new PropertyValues();
			foreach (var property in data.Objects.First(o => o.ID == objVer.ID).Properties)
			{
				var value = new PropertyValue { PropertyDef = property.Key };
				value.TypedValue.SetValue(MFDataType.MFDatatypeMultiSelectLookup, property.Value);
				values.Add(value);
			}
			return values;
		}
	}

	/// <summary>
	/// An in-memory vault built from the JSON text of a vault file.
	/// </summary>
	public class Vault
	{
		private readonly VaultData data;

		public Vault(string json)
		{
			data = JsonConvert.DeserializeObject<VaultData>(json);
			PropertyDefOperations = new PropertyDefOperations(data);
			ValueListOperations = new ValueListOperations(data);
			ValueListItemOperations = new ValueListItemOperations(data);
			ObjectSearchOperations = new ObjectSearchOperations(data);
			ObjectPropertyOperations = new ObjectPropertyOperations(data);
		}

		public int CurrentLoggedInUserID => data.UserId;

		public SessionInfo SessionInfo { get; } = new SessionInfo();

		public PropertyDefOperations PropertyDefOperations { get; }

		public ValueListOperations ValueListOperations { get; }

		public ValueListItemOperations ValueListItemOperations { get; }

		public ObjectSearchOperations ObjectSearchOperations { get; }

		public ObjectPropertyOperations ObjectPropertyOperations { get; }

		public ServerVersion GetServerVersionOfVault()
		{
			return new ServerVersion { Display = data.ServerVersion };
		}
	}
}
