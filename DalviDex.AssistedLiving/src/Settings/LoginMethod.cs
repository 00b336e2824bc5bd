namespace DalviDex.AssistedLiving.Settings
{
    /// <summary>
    /// Login methods that can be configured in the application.
    /// </summary>
    public enum LoginMethod
    {
        /// <summary>
        /// A classic username password login without NetID or VårdID
        /// </summary>
        Basic = 0,
        
        /// <summary>
        /// Login method enabling NetID or VårdID login
        /// </summary>
        Siths = 1,

        /// <summary>
        /// Login method enabling YubiKey login
        /// </summary>
        YubiKey = 2,

        /// <summary>
        /// Login method enabling NetID or VårdID login, using less user interaction
        /// </summary>
        SoftSiths = 3,
   
        /// <summary>
        /// Login method enabling SAML (https://en.wikipedia.org/wiki/SAML_2.0) login
        /// </summary>
        Saml = 4,

        Anonymous = 5,

        Mandatory = 6,

        MobilePhoneNumber = 7
          
    }
}
