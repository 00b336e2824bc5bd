/*
 * Supplies this app's icon and update image file names, adding to the shared image set.
 */
using DalviDexSharedUI.Appearance;

namespace DalviDexPIUI.Appearance
{
    internal class DalviDexPIImages : DalviDexSharedImages
    {
        internal static string PIIconRounded    { get { return "PPidgeonGreyRounded.png"; } }
        internal static string UpdateAppImage   { get { return "ic_updateapp.png"; } }
    }
}
