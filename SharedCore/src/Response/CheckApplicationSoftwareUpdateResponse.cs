/*
 * Response of a software update check; UpgradeInformation stays null until it is set.
 */
using SharedCore.Model;

namespace SharedCore.Response
{
    public class CheckApplicationSoftwareUpdateResponse : AbstractResponse
    {
        public CheckApplicationSoftwareUpdateResponse() : base()
        {
        }

        public SoftwareUpgradeInformation UpgradeInformation { get; set; }
    }
}
