/*
 * Identifiers for the CombiQ door unlock page: the page, the button that pops it, the room code
 * entry, the wrong-code label and the unlock button.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class CombiQUnlockDoorPage
    {
        public string Page => "com.renrito.Id.CombiQUnlockDoorPage";
        public string PopPageButton => "com.renrito.Id.PopCombiQUnlockDoorPageButton";
        public string RoomCodeEntry => "com.renrito.Id.CombiQRoomCodeEntry";
        public string WrongRoomCodeInformationLabel => "com.renrito.Id.CombiQWrongRoomCodeInformationLabel";
        public string UnlockButton => "com.renrito.Id.CombiQUnlockDoorButton";
    }
}
