/*
 * Loads the local OS version and workflow, a database server's workflow by platform name, and that
 * server's version from a string.
 */
using CertifiedVersionEngine.DataModel;
using CertifiedVersionEngine.DataModel.Enums;
using OperatingSystem = CertifiedVersionEngine.DataModel.OperatingSystem;

namespace CertifiedVersionEngine.VersionEngine
{
    public interface IVersionEngine
    {
        OperatingSystem LoadOperatingSystemVersion();
        OperatingSystemWorkflow LoadOperatingSystemWorkflow();
        /// <summary>
        /// Receives the platform name that ComplianceController takes from the query string.
        /// </summary>
        DatabaseServerWorkflow LoadDatabaseServerWorkflow(string databaseServerWorkflow);
        Database LoadDatabaseServerVersion(DatabaseServerWorkflow databaseServerWorkflow, string version);
    }
}
