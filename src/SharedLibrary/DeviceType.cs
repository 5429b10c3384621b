/*
 * Device kinds a result can carry; UNKNOWN, the first member, is the default value.
 */
namespace Torritix.Services.PHome.SharedLibrary
{
    public enum DeviceType
    {
        UNKNOWN,
        NETWORKINGSWITCH,
        EQUALLOGIC,
        EQUALLOGIC_PA,
        NASAPPLIANCE
    }
}
