namespace DalviDex.AssistedLiving.PersonalAssistance
{
    /// <summary>
    /// A core that runs the Personal Assistance module.
    /// </summary>
    public interface IPersonalAssistanceSupportedCore : IAssistedLivingSupportedCore
    {
        PersonalAssistanceManager PersonalAssistanceManager { get; }
    }
}
