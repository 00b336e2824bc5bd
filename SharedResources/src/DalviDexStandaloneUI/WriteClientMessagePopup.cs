/*
 * Holds fixed ids for the client message editor popup: the editor, its error label, and the close,
 * send and cancel buttons; CloseEditorButton's id reads CloseWriteClientMessageButton.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class WriteClientMessagePopup
    {
        public string CloseEditorButton => "com.renrito.Id.CloseWriteClientMessageButton";
        public string Editor => "com.renrito.Id.WriteClientMessageEditor";
        public string ErrorLabel => "com.renrito.Id.WriteClientMessageLayoutErrorLabel";
        public string SendClientMessageButton => "com.renrito.Id.SendClientMessageButton";
        public string CancelWriteClientMessageButton => "com.renrito.Id.CancelWriteClientMessageButton";
    }
}
