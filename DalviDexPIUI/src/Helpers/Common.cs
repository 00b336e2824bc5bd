/*
 * Exposes the shared Common helpers under this app's namespace, adding no members.
 */
namespace DalviDexPIUI.Helpers
{
    internal class Common : DalviDexSharedUI.Helpers.Common
    {
    }
}
