/*
 * Identity kinds with no explicit values, so WARRANTY is 0 and WINDOWS_OS_NEW is 1.
 */
namespace Torritix.Services.PHome.SharedLibrary
{
    public enum IdentityType
    {
        WARRANTY,
        WINDOWS_OS_NEW
    }
}
