/*
 * Holds the logging settings (an enabled flag, a log file path and a minimum level) as a data
 * contract exposed to the configuration editor, with value equality so that instances with the
 * same three settings compare equal and hash alike.
 */
using CyviRel.VAF.Configuration;
using System.Runtime.Serialization;

namespace CyviRel.SimpleLog
{
    [DataContract]
    [System.Serializable]
    [JsonConfEditor()]
    public class LoggingConfiguration
    {
        [DataMember(Name = "enabled")]
        [JsonConfEditor(Label = "Enabled", IsRequired = true, DefaultValue = false)]
        [Security(ChangeBy = CyviRel.VAF.Configuration.SecurityAttribute.UserLevel.UserLevel_Administrators)]
        public bool Enabled { get; set; }

        [DataMember(Name = "path")]
        [JsonConfEditor(Label = "Log File Path", HelpText = "Path to log file. If blank, a temporary file will be created and used.")]
        [Security(ChangeBy = CyviRel.VAF.Configuration.SecurityAttribute.UserLevel.UserLevel_Administrators)]
        public string Path { get; set; }

        /// <summary>
        /// Level starts at Debug when the object is constructed, not only as the editor default.
        /// </summary>
        [DataMember(Name = "level")]
        [JsonConfEditor(Label = "Log Level", DefaultValue = VerbosityOptions.Debug, HelpText = "Log level (\"Trace\" is most verbose; \"Error\" is least verbose)")]
        [Security(ChangeBy = CyviRel.VAF.Configuration.SecurityAttribute.UserLevel.UserLevel_Administrators)]
        public VerbosityOptions Level { get; set; } = VerbosityOptions.Debug;

        public override bool Equals(object obj)
        {
            // Path is compared with string ==, so a null path and an empty path count as different
            // settings.
            return obj is LoggingConfiguration configuration &&
                   this.Enabled == configuration.Enabled &&
                   this.Path == configuration.Path &&
                   this.Level == configuration.Level;
        }

        public override int GetHashCode()
        {
            // Each field folds in by multiplying the running value by a fixed factor and adding
            // its hash, so overflow wraps in the default unchecked context.
            int hashCode = 319373409;
            hashCode = hashCode * -1521134295 + this.Enabled.GetHashCode();
            // A null Path contributes 0, which stays consistent with Equals.
            hashCode = hashCode * -1521134295 + (this.Path?.GetHashCode() ?? 0);
            hashCode = hashCode * -1521134295 + this.Level.GetHashCode();
            return hashCode;
        }
    }
}
