// Stands in for a member of the Android build of Xamarin.Essentials that its net10.0 (netstandard)
// build lacks: the Android permissions of Permissions.LocationWhenInUse.
namespace Xamarin.Essentials
{
    public static class AndroidPermissions
    {
        extension(Permissions.LocationWhenInUse permission)
        {
            public (string androidPermission, bool isRuntime)[] RequiredPermissions => new[]
            {
                ("android.permission.ACCESS_COARSE_LOCATION", true),
                ("android.permission.ACCESS_FINE_LOCATION", true)
            };
        }
    }
}
