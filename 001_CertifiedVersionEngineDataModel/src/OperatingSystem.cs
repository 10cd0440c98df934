/*
 * Abstract base for Linux, Mac and Windows; it carries one nullable Architecture value shared by
 * every subtype.
 */
using System.Diagnostics.CodeAnalysis;
using CertifiedVersionEngine.DataModel.Enums;

namespace CertifiedVersionEngine.DataModel
{
    [ExcludeFromCodeCoverage]
    public abstract class OperatingSystem
    {
        public Architecture? Architecture { get; set; }
    }
}
