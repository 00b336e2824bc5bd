/*
 * Builds a tree of string-id catalogues that UI tests reach through one static entry point:
 * AutomationIds holds one instance per product area, and each area class holds instances of the
 * page and item classes it needs. Every property is get-only with an initializer, so each
 * catalogue object is created once with its owner and never replaced; the static ones are created
 * once, when AutomationIds is first used. The same catalogue type can sit under several owners as
 * separate instances; for example, Shared appears under AutomationIds, HomeCare, PI and
 * SeniorLiving.
 */
using SharedResources.AutomationIds.PH6000UI;
using SharedResources.AutomationIds.SharedUI;
using SharedResources.AutomationIds.DalviDexPIUI;
using SharedResources.AutomationIds.DalviDexSharedUI;
using SharedResources.AutomationIds.DalviDexStandaloneUI;

namespace SharedResources.AutomationIds
{
    public static class AutomationIds
    {
        public static SeniorLiving SeniorLiving { get; } = new SeniorLiving();
        public static HomeCare HomeCare { get; } = new HomeCare();
        public static PI PI { get; } = new PI();
        public static DalviDexShared DalviDexShared { get; } = new DalviDexShared();
        public static Shared Shared { get; } = new Shared();
    }

    /// <summary>
    /// Groups every catalogue a HomeCare test may need, including the common Shared and DalviDexShared
    /// sets.
    /// </summary>
    public class HomeCare
    {
        public Shared Shared { get; } = new Shared();
        public DalviDexShared DalviDexShared { get; } = new DalviDexShared();
        public CommonHomeCare CommonHomeCare { get; } = new CommonHomeCare();
        public Communication Communication { get; } = new Communication();
        public DigitalKeyManagement DigitalKeyManagement { get; } = new DigitalKeyManagement();
        public Locksmith Locksmith { get; } = new Locksmith();
        public PersonalAssistance PersonalAssistance { get; } = new PersonalAssistance();
        public TimeAndAttendance TimeAndAttendance { get; } = new TimeAndAttendance();
    }

    public class PI
    {
        public Shared Shared { get; } = new Shared();
        public DalviDexShared DalviDexShared { get; } = new DalviDexShared();
        public CommonPI CommonPI { get; } = new CommonPI();
        /// <summary>
        /// This property is named DigitalKeyManagement although its type is DigitalKeyManagementPI,
        /// so PI and HomeCare callers write the same member name but reach different catalogues.
        /// </summary>
        public DigitalKeyManagementPI DigitalKeyManagement { get; } = new DigitalKeyManagementPI();
    }

    /// <summary>
    /// SeniorLiving has no DalviDexShared set, unlike HomeCare and PI.
    /// </summary>
    public class SeniorLiving
    {
        public Shared Shared { get; } = new Shared();
        public Alarm Alarm { get; } = new Alarm();
        public CommonSeniorLiving CommonSeniorLiving { get; } = new CommonSeniorLiving();
    }
}
