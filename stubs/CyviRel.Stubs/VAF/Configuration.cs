// Stand-in for the host's vault application framework (VAF) configuration attributes and
// validation findings: the configuration editor itself is not rebuilt, the attributes only carry
// their values.
using System;

namespace CyviRel.VAF.Configuration
{
	[AttributeUsage(AttributeTargets.All)]
	public class JsonConfEditorAttribute : Attribute
	{
		public string Label { get; set; }
		public string HelpText { get; set; }
		public bool IsRequired { get; set; }
		public object DefaultValue { get; set; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class SecurityAttribute : Attribute
	{
		public enum UserLevel
		{
			UserLevel_Administrators
		}

		public UserLevel ChangeBy { get; set; }
	}
}

namespace CyviRel.VAF.Configuration
{
	public enum ValidationFindingType
	{
		Warning
	}

	/// <summary>
	/// One result of a configuration validation, shown to the administrator.
	/// </summary>
	public class ValidationFinding
	{
		public ValidationFinding(ValidationFindingType type, string path, string message)
		{
			Type = type;
			Path = path;
			Message = message;
		}

		public ValidationFindingType Type { get; }

		public string Path { get; }

		public string Message { get; }
	}
}
