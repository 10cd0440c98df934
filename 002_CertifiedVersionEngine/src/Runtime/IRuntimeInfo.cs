/*
 * Runtime facts for the engine; OsArchitecture uses the data model's Architecture enum, not the
 * System.Runtime.InteropServices one.
 */
using CertifiedVersionEngine.DataModel.Enums;
using System.Runtime.InteropServices;

namespace CertifiedVersionEngine.Runtime
{
    public interface IRuntimeInfo
    {
        CertifiedVersionEngine.DataModel.Enums.Architecture OsArchitecture { get; }
        OSPlatform OsPlatform { get; }
    }
}
