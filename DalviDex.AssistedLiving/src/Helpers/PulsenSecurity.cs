using System;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using DalviDex.AssistedLiving.Settings;
using SharedCore.Exceptions;
using SharedCore.Helpers;

namespace DalviDex.AssistedLiving.Helpers
{
    public class PulsenException : Exception
    {
        public PulsenException(string message) : base(message) { }
    }

    public static class PulsenSecurity
    {
        public const string SCHEME = "pulsenmobile";
        public const string HOST = "open";
        public const string PARAM = "payload";

        public static string GenerateLink(string key, string sessionId, string personIdentifier, LoginMethod loginMethod, string installationId)
        {

            var e = EncryptParameters(key, sessionId, personIdentifier, loginMethod, installationId);
            return $"{SCHEME}://{HOST}?{PARAM}={e}";

        }
        public static string EncryptParameters(string key, string sessionId, string personIdentifier, LoginMethod loginMethod, string installationId)
        {
            // A null key also fails here, because null is not equal to 32. The key must be exactly
            // 32 characters.
            if (key?.Length != 32)
            {
                throw new PulsenException("key parameter is invalid");
            }

            PulsenSecurityType pulsenSecurityType;
            // Only SoftSiths, YubiKey and Saml map to a security type; Basic, Siths and every
            // other method throw. For example, LoginMethod.YubiKey gives Yubico (7).
            switch (loginMethod)
            {
                case LoginMethod.SoftSiths:
                    pulsenSecurityType = PulsenSecurityType.Siths;
                    break;
                case LoginMethod.YubiKey:
                    pulsenSecurityType = PulsenSecurityType.Yubico;
                    break;
                case LoginMethod.Saml:
                    pulsenSecurityType = PulsenSecurityType.Saml;
                    break;
                default:
                    throw new SharedCoreException(SharedCoreErrorCode.InternalError, "Login method is not supported.");
            }

            var bouncyCastleEngine = new BouncyCastleEngine(new AesEngine(), System.Text.Encoding.UTF8);
            bouncyCastleEngine.SetPadding(new Org.BouncyCastle.Crypto.Paddings.Pkcs7Padding());

            // The fields are joined with '|', and the security type is written as its integer. For
            // example, session "s1", person "p1", YubiKey and installation "i1" give "s1|p1|7|i1".
            string arg = string.Format ("{0}|{1}|{2}|{3}", sessionId, personIdentifier, (int)pulsenSecurityType, installationId);

            string text = bouncyCastleEngine.Encrypt(arg, key);
            // The ciphertext is escaped so it can sit in the payload query parameter unchanged.
            string arg2 = Uri.EscapeDataString(text);

            return arg2;
        }

        enum PulsenSecurityType
        {
            Siths = 3,
            Yubico = 7,
            Saml = 10
        }
    }
}
