/*
 * Builds the reply intents sent back to partner apps. Each setter writes one extra under a
 * DalsaTraIntegrationIntentContract key and returns the same instance. A reply is therefore
 * assembled by chaining setters after the constructor, which fixes the action.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using DalviDex.Integration.DalsaTra;

namespace DalviDexPIAndroid.Integration.DalsaTra
{
    public class DalsaTraIntegrationResponseIntent : Android.Content.Intent
    {
        public DalsaTraIntegrationResponseIntent(string action) : base(action)
        {
        }

        internal DalsaTraIntegrationResponseIntent SetVersion(string version)
        {
            PutExtra(DalsaTraIntegrationIntentContract.Version, version);
            return this;
        }

        internal DalsaTraIntegrationResponseIntent SetCode(int code)
        {
            PutExtra(DalsaTraIntegrationIntentContract.ResultCode, code);
            return this;
        }

        internal DalsaTraIntegrationResponseIntent SetToken(string token)
        {
            PutExtra(DalsaTraIntegrationIntentContract.TokenId, token);
            return this;
        }

        internal DalsaTraIntegrationResponseIntent SetMessage(string message)
        {
            PutExtra(DalsaTraIntegrationIntentContract.Result, message);
            return this;
        }

        /// <summary>
        /// A null bundle is skipped, so the reply then carries no pass-on extra at all rather than
        /// one holding null.
        /// </summary>
        internal DalsaTraIntegrationResponseIntent SetPassOnPartnerBundle(Bundle bundle)
        {
            if (bundle != null)
            {
                PutExtra(DalsaTraIntegrationIntentContract.BundlePartnerPassOn, bundle);
            }

            return this;
        }

        /// <summary>
        /// isExtra switches the key from ResultData to ResultDataExtra, which lets one reply carry
        /// both a primary and a secondary payload. The Bundle and List overloads follow the same
        /// rule.
        /// </summary>
        internal DalsaTraIntegrationResponseIntent SetResultData(string[] data, bool isExtra)
        {
            var key = DalsaTraIntegrationIntentContract.ResultData;

            if (isExtra)
            {
                key = DalsaTraIntegrationIntentContract.ResultDataExtra;
            }

            PutExtra(key, data);
            return this;
        }

        internal DalsaTraIntegrationResponseIntent SetResultData(Bundle data, bool isExtra)
        {
            var key = DalsaTraIntegrationIntentContract.ResultData;

            if (isExtra)
            {
                key = DalsaTraIntegrationIntentContract.ResultDataExtra;
            }

            PutExtra(key, data);
            return this;
        }

        internal DalsaTraIntegrationResponseIntent SetResultData(List<int> data, bool isExtra)
        {
            var key = DalsaTraIntegrationIntentContract.ResultData;

            if (isExtra)
            {
                key = DalsaTraIntegrationIntentContract.ResultDataExtra;
            }

            // Android integer-array-list extras hold Java Integer objects, so each int is boxed
            // first. For example, [3, 7] becomes Integer 3 and Integer 7 in the same order, and an
            // empty list yields an empty extra.
            var bundableList = new List<Java.Lang.Integer>();

            foreach (var val in data)
            {
                bundableList.Add(Java.Lang.Integer.ValueOf(val));
            }

            var intArrExtra = bundableList.AsReadOnly();
            PutIntegerArrayListExtra(key, intArrExtra);
            return this;
        }

        internal DalsaTraIntegrationResponseIntent SetOperatedDeviceAddress(string address)
        {
            PutExtra(DalsaTraIntegrationIntentContract.DeviceAddress, address);
            return this;
        }

        /// <summary>
        /// Unlike the other setters, this one takes its key from the caller, so any contract key
        /// can be given an int value.
        /// </summary>
        internal DalsaTraIntegrationResponseIntent SetReturnData(string key, int data)
        {
            PutExtra(key, data);
            return this;
        }
    }
}
