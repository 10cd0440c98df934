/*
 * Empty abstract base from which Oracle derives, and through it OracleClient and OracleDatabase.
 */
namespace CertifiedVersionEngine.DataModel
{
    public abstract class Database
    {
    }
}
