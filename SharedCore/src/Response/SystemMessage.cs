using System;

namespace SharedCore.Response
{
    /// <summary>
    /// A message from the core to the user. A yes/no question reports the answer to OnAgreement.
    /// </summary>
    public class SystemMessage
    {
        public SystemMessageType Type { get; set; }
        public string Title { get; set; } = string.Empty;
        public string Content { get; set; } = string.Empty;
        public bool IsBlockingMessage { get; set; }
        public bool IsYesNoQuestion { get; set; }
        public Action<bool> OnAgreement { get; set; }
    }
}
