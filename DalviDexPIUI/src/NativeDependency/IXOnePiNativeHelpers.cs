/*
 * Platform contract with one asynchronous hook that signals core initialization has completed.
 */
using System.Threading.Tasks;

namespace DalviDexPIUI.NativeDependency
{
    public interface IXOnePINativeHelpers
    {
        Task CoreInitCompleted();
    }
}
