/*
 * Restriction levels for device controls, from showing everything down to one kind only.
 */
namespace DalviDexPIUI.Pages
{
    public enum DeviceControlRestrictions
    {
        ShowEverything,
        OnlyForStartVisit,
        OnlyForEndVisit,
        OnlyLocations,
        OnlyMedicalCabinets,
    }
}
