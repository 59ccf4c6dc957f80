/*
 * Device form factor. Tablet is the default value 0.
 */
namespace BelviRen.Social.Services
{
    public enum DeviceType
    {
        Tablet,
        Phone
    }
}
