/*
 * Lets shared UI code report that core initialization has finished; the call signals
 * IntegrationHelper and returns an already-completed task.
 */
using System.Threading.Tasks;
using DalviDexPIAndroid.Integration.Helper;
using DalviDexPIUI.NativeDependency;

namespace DalviDexPIAndroid.NativeDependency
{
    class DalviDexPINativeHelpers : IXOnePINativeHelpers
    {
        public Task CoreInitCompleted()
        {
            IntegrationHelper.TriggerInitializationActivityFinished();
            return Task.CompletedTask;
        }
    }
}
