using System.IO;
using CyviRel.Extensibility.Framework.IntelligenceServices;
using CyviRel.SimpleLog;

namespace CyviRel.ExternalConnectors.InformationExtractor
{
	/// <summary>
	/// A provider's diagnostic messages: written to its log file while its logging configuration is
	/// enabled (a temporary file when the path is blank), and kept for its dashboard when at or above
	/// the configured level.
	/// </summary>
	internal class ProviderLog
	{
		private readonly Log log;
		private readonly LoggingConfiguration configuration;
		private readonly IntelligenceServiceDashboardData dashboardData;

		internal ProviderLog(LoggingConfiguration configuration, IntelligenceServiceDashboardData dashboardData)
		{
			this.configuration = configuration ?? new LoggingConfiguration();
			this.dashboardData = dashboardData;
			if (this.configuration.Enabled)
			{
				LogFile = string.IsNullOrWhiteSpace(this.configuration.Path) ? Path.GetTempFileName() : this.configuration.Path;
				log = new Log(LogFile, LogOptions.TextFile, this.configuration.Level);
			}
		}

		/// <summary>
		/// The file logged to; null while logging is disabled.
		/// </summary>
		internal string LogFile { get; }

		internal void AddMsg(string message, VerbosityOptions verbosity)
		{
			log?.AddMsg(message, verbosity);
			if (verbosity >= configuration.Level)
			{
				dashboardData.AddMessage(message);
			}
		}
	}
}
