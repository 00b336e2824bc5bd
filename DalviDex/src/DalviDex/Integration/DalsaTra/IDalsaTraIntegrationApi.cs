/*
 * Declares the requests a partner can make, one method per request action. Each method takes the
 * partner's pass-on bundle as object so an implementation can hand it back with the reply, and
 * only Focus returns no Task.
 */
using System.Threading.Tasks;

namespace DalviDex.Integration.DalsaTra
{
    /// <summary>
    /// Interface handling the ingoing requests
    /// </summary>
    public interface IDalsaTraIntegrationApi
    {
        string PartnerPackageName { get; }
        bool IsServiceBound { get; set; }

        /// <summary>
        /// Omitting partnerDeviceId passes the empty string.
        /// </summary>
        Task Register(string licenseKey, string phoneName, string phoneNumber, object passOnPartnerBundle, string partnerDeviceId = "");

        Task Login(string token, string username, string password, object passOnPartnerBundle);

        Task StartIntegrationService(string partnerPackageName, object passOnPartnerBundle);
        Task StopIntegrationService(object passOnPartnerBundle);

        Task CheckUpdate(object passOnPartnerBundle);
        Task ChangeBattery(string token, string externalClientId, object passOnPartnerBundle);
        /// <summary>
        /// Takes several external ids at once, where ChangeBattery and OperateDevice each take a
        /// single id.
        /// </summary>
        Task CheckLocks(string token, string[] externalClientIds, object passOnPartnerBundle);
        Task GetCustomers(string token, object passOnPartnerBundle);
        Task OperateDevice(string token, object passOnPartnerBundle, string externalClientId, DalsaTraIntegrationIntentContract.OperationType operationType);
        Task GetCoreInformation(object passOnPartnerBundle);
        Task UpdateApp(string token, object passOnPartnerBundle);
        Task SearchDevice(string token, object passOnPartnerBundle);
        void Focus(object passOnPartnerBundle);
    }
}
