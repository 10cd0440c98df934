/*
 * Subtype of OperatingSystem with no members beyond the inherited nullable Architecture.
 */
namespace CertifiedVersionEngine.DataModel
{
    public class Linux : OperatingSystem
    {
    }
}
