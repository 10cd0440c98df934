/*
 * Contract for reading the host operating system's version and workflow, and for turning a
 * database workflow name and version string into database models.
 */
using CertifiedVersionEngine.DataModel;
using CertifiedVersionEngine.DataModel.Enums;

namespace CertifiedVersionEngine.VersionHandler
{
    public interface IVersionEngine
    {
        OperatingSystem LoadOperatingSystemVersion();
        OperatingSystemWorkflow LoadOperatingSystemWorkflow();
        DatabaseServerWorkflow LoadDatabaseServerWorkflow(string databaseServerWorkflow);
        Database LoadDatabaseServerVersion(DatabaseServerWorkflow databaseServerWorkflow, string version);
    }
}
