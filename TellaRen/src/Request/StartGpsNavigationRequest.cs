/*
 * Request that turns a client address into coordinates by geocoding and opens the device map app
 * in navigation mode at the first match. The address parts are masked in the logs and joined with
 * spaces into one query. Any geocoding exception becomes GeoCodingLocationFailed, while an empty
 * result becomes LocationNotFound.
 */
using System;

using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Model;
using TellaRen.Exceptions;
using SharedCore.Request;
using SharedCore.Logging;
using SharedCore.Helpers;
using SharedResources.Resources;

namespace TellaRen.Request
{
    /// <summary>
    /// Class to handle navigation requests. It gets an address as parameter, tries to get the geolocation and
    /// starts GPS navigation in the default navigation app, which can be Google or Apple Maps.
    /// </summary>
    public class StartGpsNavigationRequest : AbstractNativeResourcesRequest
    {
        private const string DEBUG_TAG = "StartGPSNavigation";

        #region Properties
        /// <summary>
        /// Main address to navigate to.
        /// </summary>
        /// <value>The address.</value>
        public ClientAddress Address { get; set; } = new ClientAddress();

        #endregion Properties


        #region implemented abstract members of AbstractRequest

        protected override async Task<SharedCore.Response.NativeResourcesResponse> ProcessRequest()
        {
            var locations = new List<Location>();
            try
            {
                if (!string.IsNullOrWhiteSpace(Address.MainAddress))
                {
                    Logger.Info(DEBUG_TAG, $"Using Main Address {Address.MainAddress.MaskWithStars()}");
                }
                if (!string.IsNullOrWhiteSpace(Address.ZipCode))
                {
                    Logger.Info(DEBUG_TAG, $"Using ZipCode {Address.ZipCode.MaskWithStars()}");
                }
                if (!string.IsNullOrWhiteSpace(Address.City))
                {
                    Logger.Info(DEBUG_TAG, $"Using City {Address.City.MaskWithStars()}");
                }
                // Empty parts are still joined: MainAddress "Main St 1", no ZipCode and City
                // "Town" give the query "Main St 1  Town" with two spaces, since a null part
                // interpolates as empty.
                locations.AddRange(await SharedCore.Device.SharedEssentials.GetGeocoding.GetLocationsAsync($"{Address.MainAddress} {Address.ZipCode} {Address.City}"));
            }
            catch (Exception ex)
            {
                // The original exception is only logged; the thrown error is created without it as
                // inner exception.
                Logger.Error(DEBUG_TAG, $"Exception during fetching Geocoding location. Ex: {ex}", ex);
                throw new TellaRenException(TellaRenErrorCode.GeoCodingLocationFailed);
            }

            // Only the first geocoding match is used, and the map label is MainAddress even when
            // it is blank.
            if (locations.Count() > 0)
            {
                await SharedCore.Device.SharedEssentials.GetMap.OpenAsync(locations.First(), new MapLaunchOptions { Name = Address.MainAddress, NavigationMode = NavigationMode.Default });
            }
            else
            {
                throw new TellaRenException(TellaRenErrorCode.LocationNotFound);
            }

            return new SharedCore.Response.NativeResourcesResponse();
        }

        #endregion implemented abstract members of AbstractRequest
    }
}
