/*
 * Platform service that returns a DeviceInfo from the Configs namespace.
 */
using BelreMex.Configs;

namespace BelreMex.Services
{
    public interface IDeviceInfo
    {
        DeviceInfo Get();
    }
}
