/*
 * App kinds recorded per online device; Unkown, the first member, is the default value.
 */
namespace DalviDex.AssistedLiving.Communication.Model
{
    public enum AppType
    {
        Unkown,
        HomeCare,
        PI,
        SeniorLiving
    }
}
