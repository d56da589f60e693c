namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Normalization
{
	/// <summary>
	/// Codes naming how a found value is normalized. Dates become yyyy-MM-dd.
	/// </summary>
	public static class NormalizationCode
	{
		/// <summary>Any date form known to the date extractor, else parsed with the given culture.</summary>
		public const string Date = "Date";
		/// <summary>"January 5, 2024", "5 January 2024" or "2024-01-05".</summary>
		public const string DateEnUs = "DateEnUs";
		/// <summary>"5.1.2024", "5.1.24", "5. tammikuuta 2024" or "2024-01-05".</summary>
		public const string DateFi = "DateFi";
	}
}
