namespace CertifiedVersionEngine.Client.UsageData
{
    /// <summary>
    /// The engine's features whose use is reported.
    /// </summary>
    public enum Feature
    {
        OsComplianceFunction,
        DatabaseComplianceFunction,
        PolicyFilesDownload,
        OperatingSystemRuleEvaluation,
        DatabaseServerRuleEvaluation,
        RuntimeEvent_ReadOperatingSystem_Runtime
    }
}
