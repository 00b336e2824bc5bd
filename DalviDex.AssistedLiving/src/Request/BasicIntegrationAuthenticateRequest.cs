using System.Threading.Tasks;

using SharedCore.Logging;

using DalviDex.AssistedLiving.Response;

namespace DalviDex.AssistedLiving.Request
{
	public class BasicIntegrationAuthenticateRequest : BasicAuthenticateRequest
    {
        private new readonly string DEBUG_TAG = "BasicIntegrationAuthenticateRequest";


        public BasicIntegrationAuthenticateRequest() : base()
        {
            RefreshDataCache = true;
            MaxDataCacheAgeHours = 0;
            RefreshAccessCache = true;
            MaxAccessCacheAgeHours = 0;

            ShouldAttemptOnlineLogin = false;
            LoginRequiresPassword = false;
        }

		protected override async Task<AuthenticateResponse> ProcessRequest()
        {
            Logger.Debug(DEBUG_TAG, "Processing Integration-login");

            // -----------------------------------------------------------------
            // Make sure there are no old CCLM.
            // this is important since some resources might not be included
            // anymore, which basically means their access should be revokked
            // -----------------------------------------------------------------
            await Core.AssistedLivingManager.Model.Storage.RemoveAllClientConvenienceListMapping();

            AuthenticateResponse response = await base.ProcessRequest();

            UpdateStatus("Ready!", false);

            return response;
        }
	}
}
