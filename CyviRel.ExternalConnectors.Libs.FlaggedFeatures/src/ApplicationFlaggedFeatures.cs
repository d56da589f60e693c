/*
 * Answers whether each named feature is enabled by comparing the maturity the code declares for it
 * with the execution mode the server reports for its binaries. Every boolean property passes a
 * fixed feature name and a declared Maturity to AckMode. AckMode uses the IApplicationContext
 * given to the constructor to ask the server for the execution mode and for an optional
 * per-feature maturity override. Server strings are mapped to Maturity values, and any unknown
 * string or thrown exception becomes Unspecified. Nothing is cached, so each property read repeats
 * both server calls and can give a different answer once the server's settings change.
 */
using CyviRel.Extensibility.Applications;

namespace CyviRel.ExternalConnectors.Libs.FlaggedFeatures
{
  /// <summary>
  /// Maturity levels used both for the server's execution mode and for a feature's declared stage.
  /// AckMode matches them through explicit case lists rather than by comparing their integer
  /// values, so reordering the members does not change which features are enabled.
  /// </summary>
  public enum Maturity
  {
    /// <summary>
    /// The default value (zero), meaning no level was read. AckMode treats it as Prod when it is
    /// the execution mode and as no override when it comes from the per-feature override. As a
    /// declared maturity it never enables a feature.
    /// </summary>
    Unspecified,

    /// <summary>
    /// Do not connect to reality. Or perform any activity whatsoever.
    /// </summary>
    Off,

    /// <summary>
    /// Developing this capability.
    /// </summary>
    Dev,
    
    /// <summary>
    /// Anything goes.
    /// Available for customer setup in too-soon-to-use situations.
    /// </summary>
    Alpha,

    /// <summary>
    /// Formal release or better.
    /// </summary>
    Prod
  }

  /// <summary>
  /// Exposes one boolean property per feature flag. The string literal in each getter is the key
  /// handed to the server's override lookup, so renaming the literal, not the property, changes
  /// which override applies. Two properties passing the same literal would share one override.
  /// </summary>
  public class ApplicationFlaggedFeatures
  {
    /// <summary>
    /// Source of the server access used by both lookups; assigned by the constructor and read on
    /// every flag evaluation.
    /// </summary>
    internal IApplicationContext ApplicationContext;
    /// <summary>
    /// Stores the context without checking it. If it is null, each server call throws inside the
    /// lookups' try blocks and both lookups return Unspecified. The mode then falls back to Prod,
    /// so only features declared Prod come back true.
    /// </summary>
    public ApplicationFlaggedFeatures(IApplicationContext applicationContext)
    {
      ApplicationContext = applicationContext;
    }
    /// <summary>
    /// Decides whether a feature is on. It resolves the execution mode, replaces the declared
    /// maturity with any server override, then enables the feature when the effective maturity is
    /// one the mode accepts. Dev mode accepts Dev, Alpha and Prod; Alpha mode accepts Alpha and
    /// Prod; Prod mode accepts only Prod. Example: with mode ALPHA, a feature declared Dev and no
    /// override gives false, while the same feature with override PROD gives true.
    /// </summary>
    internal bool AckMode(string featureName, Maturity declaredMaturity, string regKey = "")
    {
      // Unspecified here covers an unreadable mode, an unrecognized string and a thrown exception
      // alike.
      Maturity effectiveCurrentExecutionMode = TryReadingServerBinaryExecutionMode();
      // A server that reports no usable mode is treated as production, the strictest mode, so only
      // Prod-level features stay on.
      if (effectiveCurrentExecutionMode == Maturity.Unspecified)
        effectiveCurrentExecutionMode = Maturity.Prod;
      // Off as an execution mode is also mapped to Prod, so it does not switch every feature off.
      // Features are turned off one at a time, by declaring or overriding them as Off.
      if (effectiveCurrentExecutionMode == Maturity.Off)
        effectiveCurrentExecutionMode = Maturity.Prod;
      Maturity effectiveDeclaredMaturity = declaredMaturity;
      // The server's override outranks the code's declared maturity in both directions: it can
      // promote a Dev feature to Prod or force a Prod feature to Off.
      Maturity fromServerOverride = TryReadingServerFeatureFlagMaturityLevelOverride(featureName);
      // Only Unspecified means no override. An override of Off is applied, then matches no case
      // below, so the feature reads false in every mode.
      if (fromServerOverride != Maturity.Unspecified)
        effectiveDeclaredMaturity = fromServerOverride;
      switch (effectiveCurrentExecutionMode)
      {
        // Most permissive mode: every effective maturity except Off and Unspecified passes.
        case Maturity.Dev:
          if (effectiveDeclaredMaturity == Maturity.Dev ||
              effectiveDeclaredMaturity == Maturity.Alpha ||
              effectiveDeclaredMaturity == Maturity.Prod)
            return true;
          break;

        // Example: a feature declared Alpha is on here and in Dev mode, but off in Prod mode.
        case Maturity.Alpha:
          if (effectiveDeclaredMaturity == Maturity.Alpha ||
              effectiveDeclaredMaturity == Maturity.Prod)
            return true;
          break;

        // Only features declared or overridden as Prod pass in production.
        case Maturity.Prod:
          if (
              effectiveDeclaredMaturity == Maturity.Prod)
            return true;
          break;

        default:
          break;
      }

      // Every unmatched combination, including a declared or overridden Off and a declared
      // Unspecified, ends here as disabled.
      return false;
    }
    /// <summary>
    /// Maps the server's binary execution mode string to a Maturity. Matching is exact and
    /// case-sensitive, and only DEV, ALPHA and PROD are recognized. Anything else, including null,
    /// falls to default and returns Unspecified. OFF is not among the strings recognized here,
    /// unlike in the override reader.
    /// </summary>
    private Maturity TryReadingServerBinaryExecutionMode()
    {
      try
      {
        // The server call runs inside the try so that a failing or unreachable server yields
        // Unspecified instead of throwing out of every flag property.
        switch (AccessExtensibilityFfMethodForBinaryExecutionMode())
        {
          case "DEV":
            return Maturity.Dev;

          case "ALPHA":
            return Maturity.Alpha;

          case "PROD":
            return Maturity.Prod;

          default:
            break;
        }
      }
      catch (System.Exception)
      {
        // Any exception is swallowed, so the caller cannot tell a failure from an unknown mode,
        // and AckMode treats both as Prod.
        return Maturity.Unspecified;
      }

      return Maturity.Unspecified;
    }

    /// <summary>
    /// The only place the execution mode is read from the server. It is called only from inside the
    /// try block above, so its exceptions, including those from a null context or ServerAccess, are
    /// caught there.
    /// </summary>
    private string AccessExtensibilityFfMethodForBinaryExecutionMode()
    {
      return ApplicationContext.ServerAccess.GetServerBinaryExecutionMode();
    }

    /// <summary>
    /// Maps a per-feature override string to a Maturity. It recognizes OFF, DEV, ALPHA and PROD
    /// only as spelled here, in upper case. Any other value, null included, or an exception yields
    /// Unspecified, which AckMode reads as no override.
    /// </summary>
    private Maturity TryReadingServerFeatureFlagMaturityLevelOverride(string featureName)
    {
      try
      {
        switch (AccessExtensibilityServerFfOverride(featureName))
        {
          // OFF is recognized only for overrides, so the server can disable a single feature
          // regardless of its declared maturity or the execution mode.
          case "OFF":
            return Maturity.Off;

          case "DEV":
            return Maturity.Dev;

          case "ALPHA":
            return Maturity.Alpha;

          case "PROD":
            return Maturity.Prod;

          default:
            break;
        }
      }
      catch (System.Exception)
      {
        // A failed override lookup leaves the declared maturity in force rather than disabling the
        // feature.
        return Maturity.Unspecified;
      }

      return Maturity.Unspecified;
    }

    /// <summary>
    /// Passes the feature name through unchanged, so the server lookup receives exactly the string
    /// literal written in the property getter.
    /// </summary>
    private string AccessExtensibilityServerFfOverride(string featureName)
    {
      return ApplicationContext.ServerAccess.GetServerFeatureFlagMaturityLevelOverride(featureName);
    }

    /// <summary>
    /// Each property below runs AckMode on every read, making two server calls, so testing a flag
    /// repeatedly pays that cost each time. A feature declared Prod, like this one, is on in every
    /// execution mode unless the server overrides it.
    /// </summary>
    public bool AllowDeselectClass { get { return AckMode("AllowDeselectClass", Maturity.Prod); } }

    /// <summary>
    /// Declared Alpha: on when the server mode is DEV or ALPHA, and off under PROD or an unreadable
    /// mode, unless overridden.
    /// </summary>
    public bool AnalyticsForFTSLanguagesOfVault { get { return AckMode("AnalyticsForFTSLanguagesOfVault", Maturity.Alpha); } }

    public bool AutomaticReindexing { get { return AckMode("AutomaticReindexing", Maturity.Alpha); } }

    public bool BlockEnlistingTransactionsOffline { get { return AckMode("BlockEnlistingTransactionsOffline", Maturity.Alpha); } }

    public bool ConnectorPlainTextExtraction { get { return AckMode("ConnectorPlainTextExtraction", Maturity.Prod); } }

    public bool DtSearchInSeparateProcess { get { return AckMode("DtSearchInSeparateProcess", Maturity.Prod); } }

    public bool EdgeRuntimeFixedVersionInstall { get { return AckMode("EdgeRuntimeFixedVersionInstall", Maturity.Alpha); } }

    public bool ExternalRepositoryObjectMigration { get { return AckMode("ExternalRepositoryObjectMigration", Maturity.Prod); } }

    public bool ExtRepDtSearchTextExtratorFallbackInMFServer { get { return AckMode("ExtRepDtSearchTextExtratorFallbackInMFServer", Maturity.Alpha); } }

    public bool F13626_ExternalRepositoryObjectMigrationPhase2 { get { return AckMode("F13626_ExternalRepositoryObjectMigrationPhase2", Maturity.Prod); } }

    public bool F14140_AnonymousAuthentication { get { return AckMode("F14140_AnonymousAuthentication", Maturity.Prod); } }

    /// <summary>
    /// Declared Dev: on only when the server reports DEV, unless an override of ALPHA or PROD
    /// promotes it under a matching mode.
    /// </summary>
    public bool F14416_NewWebUIExt { get { return AckMode("F14416_NewWebUIExt", Maturity.Dev); } }

    public bool F1942_EOT { get { return AckMode("F1942_EOT", Maturity.Prod); } }

    public bool F19538_FullControlOfVaultCanUsePluginReplication { get { return AckMode("F19538_FullControlOfVaultCanUsePluginReplication", Maturity.Prod); } }

    public bool F25539_GroundLinkForServiceFabricAndMultiServer { get { return AckMode("F25539_GroundLinkForServiceFabricAndMultiServer", Maturity.Prod); } }

    public bool F25807_HomeScreen { get { return AckMode("F25807_HomeScreen", Maturity.Alpha); } }

    public bool F25863_NewWebESignSupport { get { return AckMode("F25863_NewWebESignSupport", Maturity.Prod); } }

    public bool F26555_AddNewVersionBasedOnConflictObject { get { return AckMode("F26555_AddNewVersionBasedOnConflictObject", Maturity.Prod); } }

    public bool F26555_AllowAllSeeDeletedConflictObjects { get { return AckMode("F26555_AllowAllSeeDeletedConflictObjects", Maturity.Prod); } }

    public bool F27554_ExternalMailSourcesGoogleImap4 { get { return AckMode("F27554_ExternalMailSourcesGoogleImap4", Maturity.Prod); } }

    public bool F27554_ExternalMailSourcesOauth { get { return AckMode("F27554_ExternalMailSourcesOauth", Maturity.Prod); } }

    public bool F28881_ServerConfigurationAPI { get { return AckMode("F28881_ServerConfigurationAPI", Maturity.Prod); } }

    public bool F29744_SharedIndexConfiguration { get { return AckMode("F29744_SharedIndexConfiguration", Maturity.Prod); } }

    public bool F30696_WOPICoAuthoringMSM { get { return AckMode("F30696_WOPICoAuthoringMSM", Maturity.Prod); } }

    public bool F31628_LoggingConfigurationFromOneDb { get { return AckMode("F31628_LoggingConfigurationFromOneDb", Maturity.Prod); } }

    public bool F31628_StaticMultiServerID { get { return AckMode("F31628_StaticMultiServerID", Maturity.Prod); } }

    public bool F35171_CoauthoringSupportForNewWeb { get { return AckMode("F35171_CoauthoringSupportForNewWeb", Maturity.Prod); } }

    public bool F36001_DuplicateDetectionImprovements { get { return AckMode("F36001_DuplicateDetectionImprovements", Maturity.Prod); } }

    public bool F39594_SmartMigration_MassMigrationAndPromotion { get { return AckMode("F39594_SmartMigration_MassMigrationAndPromotion", Maturity.Prod); } }

    /// <summary>
    /// The literal keeps its lowercase first letter, and the override lookup receives this exact
    /// string.
    /// </summary>
    public bool f4063_UpgradeLogicalDestructionTimestamp { get { return AckMode("f4063_UpgradeLogicalDestructionTimestamp", Maturity.Dev); } }

    public bool F41409_VaultAdminCanInstallVaultAppsAndVBScripts { get { return AckMode("F41409_VaultAdminCanInstallVaultAppsAndVBScripts", Maturity.Prod); } }

    public bool F41518_ACLChangeFTSIndexing { get { return AckMode("F41518_ACLChangeFTSIndexing", Maturity.Prod); } }

    public bool F41639_IgnoreStaticRelevanceOrderWithVaultDBQueries { get { return AckMode("F41639_IgnoreStaticRelevanceOrderWithVaultDBQueries", Maturity.Prod); } }

    public bool F4215_ExternalRepo_OauthAuthentication { get { return AckMode("F4215_ExternalRepo_OauthAuthentication", Maturity.Dev); } }

    /// <summary>
    /// This flag and the next share a prefix but are separate flags, each with its own override
    /// key, so they can be set independently.
    /// </summary>
    public bool F42303_InstallAppUserMenu { get { return AckMode("F42303_InstallAppUserMenu", Maturity.Dev); } }

    public bool F42303_openInDesktop { get { return AckMode("F42303_openInDesktop", Maturity.Dev); } }

    public bool F44722_EventLogRefreshUI { get { return AckMode("F44722_EventLogRefreshUI", Maturity.Dev); } }

    /// <summary>
    /// Long literal names are sent to the server as written; nothing trims or shortens them on the
    /// way to the override lookup.
    /// </summary>
    public bool F45135_CyviRel_Mentions_UserMentionedInDocumentComment_Generates_Email_To_User { get { return AckMode("F45135_CyviRel_Mentions_UserMentionedInDocumentComment_Generates_Email_To_User", Maturity.Dev); } }

    public bool F45866_WebCompCheckin { get { return AckMode("F45866_WebCompCheckin", Maturity.Dev); } }

    public bool F46186_WidgetAppEnabled { get { return AckMode("F46186_WidgetAppEnabled", Maturity.Dev); } }

    public bool F46186_WidgetOpenDocument { get { return AckMode("F46186_WidgetOpenDocument", Maturity.Dev); } }

    public bool F46393_VaultAppDependencies { get { return AckMode("F46393_VaultAppDependencies", Maturity.Dev); } }

    public bool F48299_CustomObjectTypeIcons { get { return AckMode("F48299_CustomObjectTypeIcons", Maturity.Prod); } }

    public bool F48733_DesktopFacelift2022 { get { return AckMode("F48733_DesktopFacelift2022", Maturity.Dev); } }

    public bool F49351_OpenInBrowser { get { return AckMode("F49351_OpenInBrowser", Maturity.Dev); } }

    public bool F49499_ExternalConnectorHostAnalytics { get { return AckMode("F49499_ExternalConnectorHostAnalytics", Maturity.Dev); } }

    public bool f52888_RequiredProperties_ApiCall { get { return AckMode("f52888_RequiredProperties_ApiCall", Maturity.Dev); } }

    public bool F53587_RelaxValidationForRequiredProperties { get { return AckMode("F53587_RelaxValidationForRequiredProperties", Maturity.Dev); } }

    /// <summary>
    /// This flag is declared Alpha while FastNavigationInMFShell below is declared Prod. Under PROD
    /// mode this one is off and that one is on.
    /// </summary>
    public bool FastNavigationIncompatibleAppsUIInMFShell { get { return AckMode("FastNavigationIncompatibleAppsUIInMFShell", Maturity.Alpha); } }

    public bool FastNavigationInMFShell { get { return AckMode("FastNavigationInMFShell", Maturity.Prod); } }

    public bool MetadataCardConfVirtualNamespace { get { return AckMode("MetadataCardConfVirtualNamespace", Maturity.Prod); } }

    public bool MetadataRefsCheckInOfficeAddin { get { return AckMode("MetadataRefsCheckInOfficeAddin", Maturity.Alpha); } }

    public bool MetadataRefsToDataFile { get { return AckMode("MetadataRefsToDataFile", Maturity.Alpha); } }

    public bool MF1_212AdvancedOffline { get { return AckMode("MF1_212AdvancedOffline", Maturity.Prod); } }

    public bool MFAppPlatformTerminateTimeout { get { return AckMode("MFAppPlatformTerminateTimeout", Maturity.Prod); } }

    public bool MFShellOptimizedListingContentFetch { get { return AckMode("MFShellOptimizedListingContentFetch", Maturity.Prod); } }

    public bool PinboardIconAndNavigationOpt { get { return AckMode("PinboardIconAndNavigationOpt", Maturity.Prod); } }

    public bool ReplicationDeferredUpdatePhase { get { return AckMode("ReplicationDeferredUpdatePhase", Maturity.Prod); } }

    /// <summary>
    /// Declared Off: false in every execution mode. Only a server override of DEV, ALPHA or PROD
    /// can enable it, and only when the current mode accepts that override.
    /// </summary>
    public bool RepositoryHostCrawlerDisplayDataEx { get { return AckMode("RepositoryHostCrawlerDisplayDataEx", Maturity.Off); } }

    public bool RetryOnBlobServiceTimeout { get { return AckMode("RetryOnBlobServiceTimeout", Maturity.Prod); } }

    public bool RetryOnBlobServiceTimeout2 { get { return AckMode("RetryOnBlobServiceTimeout2", Maturity.Prod); } }

    public bool ScriptRecursionDiagnostics { get { return AckMode("ScriptRecursionDiagnostics", Maturity.Alpha); } }

    public bool SearchOptions { get { return AckMode("SearchOptions", Maturity.Alpha); } }

    /// <summary>
    /// Also declared Off. For example, an override of ALPHA under PROD mode still leaves it false,
    /// because Prod mode accepts only Prod.
    /// </summary>
    public bool SensitiveLogMessages { get { return AckMode("SensitiveLogMessages", Maturity.Off); } }

    public bool SourcesValueListAsManaged { get { return AckMode("SourcesValueListAsManaged", Maturity.Off); } }

    public bool T13337_Disable_parent_while_saving_metadata { get { return AckMode("T13337_Disable_parent_while_saving_metadata", Maturity.Prod); } }

    public bool T136485_DatasetDeletedCondition { get { return AckMode("T136485_DatasetDeletedCondition", Maturity.Alpha); } }

    public bool T139815_ConfirmDialogMoveView { get { return AckMode("T139815_ConfirmDialogMoveView", Maturity.Prod); } }

    public bool T139949_NeedAbilityToRenamePins { get { return AckMode("T139949_NeedAbilityToRenamePins", Maturity.Prod); } }

    public bool T146275_UnmanagedInfoCache { get { return AckMode("T146275_UnmanagedInfoCache", Maturity.Prod); } }

    public bool T146596_DtSearchTempDirUnderVaultTempDir { get { return AckMode("T146596_DtSearchTempDirUnderVaultTempDir", Maturity.Alpha); } }

    /// <summary>
    /// Declared Off. With server mode DEV and an override of DEV it becomes true, but with mode
    /// ALPHA the same override still leaves it false.
    /// </summary>
    public bool T150592_MFShellViewDataCacherFreezeFix { get { return AckMode("T150592_MFShellViewDataCacherFreezeFix", Maturity.Off); } }

    public bool T152247_ClientNoParentWindow { get { return AckMode("T152247_ClientNoParentWindow", Maturity.Dev); } }

    public bool T152247_ClientWaitFromUIThread { get { return AckMode("T152247_ClientWaitFromUIThread", Maturity.Dev); } }

    public bool T152315_PrefillableClassOnMetadataCard { get { return AckMode("T152315_PrefillableClassOnMetadataCard", Maturity.Alpha); } }

    public bool T153371_DoNotDispatchWMPaintInsideMessageFilter { get { return AckMode("T153371_DoNotDispatchWMPaintInsideMessageFilter", Maturity.Alpha); } }

    public bool T154644_CurrentTimestampIfInvalid { get { return AckMode("T154644_CurrentTimestampIfInvalid", Maturity.Prod); } }

    public bool T155231_IgnoreEditPermissionsOnClassChange { get { return AckMode("T155231_IgnoreEditPermissionsOnClassChange", Maturity.Alpha); } }

    public bool T156048_DisableAssignmentNotificationPerUser { get { return AckMode("T156048_DisableAssignmentNotificationPerUser", Maturity.Prod); } }

    public bool T156116_BlockReplicationWorkingDirectories { get { return AckMode("T156116_BlockReplicationWorkingDirectories", Maturity.Prod); } }

    public bool T156199_SetPropertiesFixACL { get { return AckMode("T156199_SetPropertiesFixACL", Maturity.Alpha); } }

    public bool T156248_CreateDBLoginWithoutDropping { get { return AckMode("T156248_CreateDBLoginWithoutDropping", Maturity.Prod); } }

    public bool T157281_CoordinatedMaintenanceForIndexers { get { return AckMode("T157281_CoordinatedMaintenanceForIndexers", Maturity.Prod); } }

    public bool T158021_ReadReplicationPackagesFromNewLocation { get { return AckMode("T158021_ReadReplicationPackagesFromNewLocation", Maturity.Prod); } }

    /// <summary>
    /// The read side above is declared Prod and this write side Dev. Under PROD mode, reading from
    /// the new location is on while writing to it is off, unless an override changes either flag.
    /// </summary>
    public bool T158021_WriteReplicationPackagesToNewLocation { get { return AckMode("T158021_WriteReplicationPackagesToNewLocation", Maturity.Dev); } }

    public bool T158244_ImprovedTemplatePerformance { get { return AckMode("T158244_ImprovedTemplatePerformance", Maturity.Prod); } }

    public bool T158992_EnableEditableTimestampInMetadataCard { get { return AckMode("T158992_EnableEditableTimestampInMetadataCard", Maturity.Prod); } }

    public bool T159136_PregenerateViewerFiles { get { return AckMode("T159136_PregenerateViewerFiles", Maturity.Prod); } }

    public bool T159398_PinboardGroups { get { return AckMode("T159398_PinboardGroups", Maturity.Prod); } }

    public bool T159768_IndexLock_UsedByAnotherProcess { get { return AckMode("T159768_IndexLock_UsedByAnotherProcess", Maturity.Prod); } }

    public bool T159850_DBSessionTimeout { get { return AckMode("T159850_DBSessionTimeout", Maturity.Alpha); } }

    public bool T159974_RefreshAfterDnD { get { return AckMode("T159974_RefreshAfterDnD", Maturity.Prod); } }

    public bool T160003_CachedIsLoggedInUser { get { return AckMode("T160003_CachedIsLoggedInUser", Maturity.Prod); } }

    public bool T160025_RepositoryLocalProcessing { get { return AckMode("T160025_RepositoryLocalProcessing", Maturity.Alpha); } }

    public bool T160071_Win11DesktopClientMenuBar { get { return AckMode("T160071_Win11DesktopClientMenuBar", Maturity.Dev); } }

    public bool T160498_ExtLocLinkFileClosing { get { return AckMode("T160498_ExtLocLinkFileClosing", Maturity.Prod); } }

    public bool T161260_UseTableVariableForOVPV { get { return AckMode("T161260_UseTableVariableForOVPV", Maturity.Prod); } }

    public bool T161478_DtSearchSkipEmailHeaders { get { return AckMode("T161478_DtSearchSkipEmailHeaders", Maturity.Prod); } }

    public bool T161866_ImproveOfflineStructuralPerformance { get { return AckMode("T161866_ImproveOfflineStructuralPerformance", Maturity.Dev); } }

    public bool T162549_UnifiedPasswordHashes { get { return AckMode("T162549_UnifiedPasswordHashes", Maturity.Dev); } }

    public bool T20320_RefreshOpenViews { get { return AckMode("T20320_RefreshOpenViews", Maturity.Prod); } }

    public bool us12161_ExcludeMigratedObjectFromReplication { get { return AckMode("us12161_ExcludeMigratedObjectFromReplication", Maturity.Prod); } }

    public bool us12163_ReplicateHistoryVersionsOfMigratedObjects { get { return AckMode("us12163_ReplicateHistoryVersionsOfMigratedObjects", Maturity.Prod); } }

    /// <summary>
    /// Declared Off while F29744_SharedIndexConfiguration is declared Prod. The two names are
    /// independent keys and their overrides do not affect each other.
    /// </summary>
    public bool us18597_SharedIndexConfiguration { get { return AckMode("us18597_SharedIndexConfiguration", Maturity.Off); } }

    public bool us19720_AzureBlobStorageV12 { get { return AckMode("us19720_AzureBlobStorageV12", Maturity.Off); } }

    public bool us23337_AzureKeyVaultForNewCloud { get { return AckMode("us23337_AzureKeyVaultForNewCloud", Maturity.Dev); } }

    public bool us23735_GetDefaultReplicationConfiguration { get { return AckMode("us23735_GetDefaultReplicationConfiguration", Maturity.Prod); } }

    public bool us29153_ShareViews { get { return AckMode("us29153_ShareViews", Maturity.Prod); } }

    public bool us31996_IndexerAnalytics { get { return AckMode("us31996_IndexerAnalytics", Maturity.Off); } }

    public bool us33490_MFAnalyticsLoginAccountAuthenticationType { get { return AckMode("us33490_MFAnalyticsLoginAccountAuthenticationType", Maturity.Off); } }

    public bool us33924_MFAnalyticsLogin { get { return AckMode("us33924_MFAnalyticsLogin", Maturity.Off); } }

    public bool us35048_ClientSettings { get { return AckMode("us35048_ClientSettings", Maturity.Prod); } }

    public bool us35138_BroadcastVaultVariablesChanged { get { return AckMode("us35138_BroadcastVaultVariablesChanged", Maturity.Prod); } }

    public bool us37012_FileLockModes { get { return AckMode("us37012_FileLockModes", Maturity.Prod); } }

    public bool us37965_VaultAttachedToServersAnalytics { get { return AckMode("us37965_VaultAttachedToServersAnalytics", Maturity.Prod); } }

    public bool us38442_MsmThumbnails { get { return AckMode("us38442_MsmThumbnails", Maturity.Dev); } }

    public bool us40046_SmartMigrationTriggerImplementation { get { return AckMode("us40046_SmartMigrationTriggerImplementation", Maturity.Off); } }

    public bool us40262_BroadcastEfficiencyImprovements { get { return AckMode("us40262_BroadcastEfficiencyImprovements", Maturity.Prod); } }

    public bool us41163_SessionPersistencePhase2 { get { return AckMode("us41163_SessionPersistencePhase2", Maturity.Prod); } }

    public bool us41372_LocalServerAdminRightsLimiter { get { return AckMode("us41372_LocalServerAdminRightsLimiter", Maturity.Prod); } }

    public bool us42822_IndexerMonitoringStatus { get { return AckMode("us42822_IndexerMonitoringStatus", Maturity.Prod); } }

    public bool us43086_ImprovedIDOLHA { get { return AckMode("us43086_ImprovedIDOLHA", Maturity.Prod); } }

    public bool us43903_AvoidInvalidatingExtRepoConnection { get { return AckMode("us43903_AvoidInvalidatingExtRepoConnection", Maturity.Prod); } }

    public bool us43952_ObjectTypeIconsUpgrade { get { return AckMode("us43952_ObjectTypeIconsUpgrade", Maturity.Prod); } }

    public bool us44803_MsmDataPush { get { return AckMode("us44803_MsmDataPush", Maturity.Prod); } }

    public bool us46277_LoginAccountAnalyticsForClient { get { return AckMode("us46277_LoginAccountAnalyticsForClient", Maturity.Prod); } }

    public bool us46535_RemoveUnreferencedUserVisibleACLInMultipleTasks { get { return AckMode("us46535_RemoveUnreferencedUserVisibleACLInMultipleTasks", Maturity.Prod); } }

    public bool us46536_LicenseTypeAnalyticsForClient { get { return AckMode("us46536_LicenseTypeAnalyticsForClient", Maturity.Prod); } }

    public bool us47188_ScheduledJobAdjustableGracePeriod { get { return AckMode("us47188_ScheduledJobAdjustableGracePeriod", Maturity.Prod); } }

    public bool us47520_SmartSearchWithMetis { get { return AckMode("us47520_SmartSearchWithMetis", Maturity.Dev); } }

    public bool us47609_SmartSearchIsOperator { get { return AckMode("us47609_SmartSearchIsOperator", Maturity.Prod); } }

    public bool us47632_DisableAutomaticInstallInMSM { get { return AckMode("us47632_DisableAutomaticInstallInMSM", Maturity.Prod); } }

    public bool us47997_ShareViewsColumnSettings { get { return AckMode("us47997_ShareViewsColumnSettings", Maturity.Prod); } }

    public bool us50551_BuiltInShareObjectType { get { return AckMode("us50551_BuiltInShareObjectType", Maturity.Dev); } }

    public bool us52477_PriorityBetweenIndexingPipelines { get { return AckMode("us52477_PriorityBetweenIndexingPipelines", Maturity.Dev); } }

    public bool us52503_MsmViewerFiles { get { return AckMode("us52503_MsmViewerFiles", Maturity.Prod); } }

    public bool us52628_MAXDOPToOne { get { return AckMode("us52628_MAXDOPToOne", Maturity.Dev); } }

    public bool us53749_AnalyticsEventThrottling { get { return AckMode("us53749_AnalyticsEventThrottling", Maturity.Alpha); } }

    public bool us54169_LoggedInUsersFromDBInMSM { get { return AckMode("us54169_LoggedInUsersFromDBInMSM", Maturity.Prod); } }

    public bool us55141_TimeTypicalOpenViewEvent { get { return AckMode("us55141_TimeTypicalOpenViewEvent", Maturity.Alpha); } }

    public bool us55177_AzureKeyVaultForMSM { get { return AckMode("us55177_AzureKeyVaultForMSM", Maturity.Prod); } }

    public bool V1506_CleanMultiServerModeTemp { get { return AckMode("V1506_CleanMultiServerModeTemp", Maturity.Prod); } }

    public bool V15088_ImportADUsersInBatches { get { return AckMode("V15088_ImportADUsersInBatches", Maturity.Prod); } }

    public bool V20514_JoinOnpremToOnedb { get { return AckMode("V20514_JoinOnpremToOnedb", Maturity.Prod); } }

    public bool V21818_ExtOTFallbackMode { get { return AckMode("V21818_ExtOTFallbackMode", Maturity.Alpha); } }

    /// <summary>
    /// Declared Off. Enabling it on a server in PROD mode requires an override of exactly PROD.
    /// </summary>
    public bool V26237_GreenLights { get { return AckMode("V26237_GreenLights", Maturity.Off); } }

    public bool V26328_AI_RSA_Signed_JWT { get { return AckMode("V26328_AI_RSA_Signed_JWT", Maturity.Dev); } }

    public bool V30656_CycleMfserverOnedbSecret { get { return AckMode("V30656_CycleMfserverOnedbSecret", Maturity.Prod); } }

    public bool V35858_Pbkdf2HashCapability { get { return AckMode("V35858_Pbkdf2HashCapability", Maturity.Prod); } }

    /// <summary>
    /// Both V35858 flags are declared Prod, so by default they are on together; an override on one
    /// leaves the other unchanged.
    /// </summary>
    public bool V35858_UsePbkdf2HashWithNewPasswords { get { return AckMode("V35858_UsePbkdf2HashWithNewPasswords", Maturity.Prod); } }

    public bool V36755_RsaAesEncryption { get { return AckMode("V36755_RsaAesEncryption", Maturity.Prod); } }

    public bool V37821_Smart_Classifier_gRPC { get { return AckMode("V37821_Smart_Classifier_gRPC", Maturity.Alpha); } }

    public bool V39168_Knowledge_Graph_gRPC { get { return AckMode("V39168_Knowledge_Graph_gRPC", Maturity.Alpha); } }

    public bool V39169_Smart_Metadata_gRPC { get { return AckMode("V39169_Smart_Metadata_gRPC", Maturity.Alpha); } }

    public bool V40040_LogReplicationTransport { get { return AckMode("V40040_LogReplicationTransport", Maturity.Prod); } }

    public bool V40387_AsyncTasksRangeAPI { get { return AckMode("V40387_AsyncTasksRangeAPI", Maturity.Prod); } }

    public bool V40995_SimplifiedPermissions { get { return AckMode("V40995_SimplifiedPermissions", Maturity.Prod); } }

    public bool V41951_VaultAdminModifyExportedDataSets { get { return AckMode("V41951_VaultAdminModifyExportedDataSets", Maturity.Dev); } }

    public bool V41956_VaultAdminCanConfigureExtMailSource { get { return AckMode("V41956_VaultAdminCanConfigureExtMailSource", Maturity.Prod); } }

    public bool V42475_LimitedParallelContentProcessing { get { return AckMode("V42475_LimitedParallelContentProcessing", Maturity.Dev); } }

    public bool V42637_MFAppPlatformTemp { get { return AckMode("V42637_MFAppPlatformTemp", Maturity.Alpha); } }

    public bool V43201_DuplicatesView { get { return AckMode("V43201_DuplicatesView", Maturity.Prod); } }

    public bool V43526_MultiThreadedVaultAttach { get { return AckMode("V43526_MultiThreadedVaultAttach", Maturity.Dev); } }

    public bool V52903_AppLoggingPath { get { return AckMode("V52903_AppLoggingPath", Maturity.Prod); } }

    public bool V54451_CommonTextExtractionPipelineAndProperties { get { return AckMode("V54451_CommonTextExtractionPipelineAndProperties", Maturity.Alpha); } }

    /// <summary>
    /// Declared Dev. With server mode DEV and no override it returns true. With server mode PROD,
    /// even an override of DEV leaves it false, since Prod mode accepts only Prod.
    /// </summary>
    public bool VaultApplicationFFTest { get { return AckMode("VaultApplicationFFTest", Maturity.Dev); } }

    public bool VaultAppSpecSimplification { get { return AckMode("VaultAppSpecSimplification", Maturity.Dev); } }

    public bool WebView2ForOAuth2 { get { return AckMode("WebView2ForOAuth2", Maturity.Alpha); } }

    /// <summary>
    /// Each new flag follows the same form: a property whose getter passes a name literal and a
    /// declared Maturity to AckMode. That literal is the key that server overrides use.
    /// </summary>
    public bool WebView2ForSAML { get { return AckMode("WebView2ForSAML", Maturity.Alpha); } }

  }
}
