/*
 * Maps readable names to single-character strings whose code points lie in the Unicode Private Use
 * Area, so text drawn in a matching icon font shows a glyph instead of a letter. Nothing here runs
 * or holds state: callers read a constant and put it wherever a string is accepted, such as a
 * label's text, and the font in use decides what is drawn. The entries are sorted alphabetically
 * by name, while their code points follow no order.
 */
namespace SharedResources.Images
{
    /// <summary>
    /// The class is static and has only const members, so it cannot be instantiated and needs no
    /// setup. Each value is a compile-time constant, which is copied into every assembly that uses
    /// it when that assembly is built; changing a code point here has no effect on callers until
    /// they are rebuilt.
    /// </summary>
    public static class IconFont
    {
        public const string Account = "\ue908";
        public const string Alarmbell = "\ue909";
        /// <summary>
        /// Name order and code order differ: Arrowdownline is U+E97D, while the next entry,
        /// Arrowleft, is U+E90A. A new icon goes into the list by its name, and its code point
        /// cannot be inferred from the entries around it.
        /// </summary>
        public const string Arrowdownline = "\ue97d";
        public const string Arrowleft = "\ue90a";
        public const string Arrowright = "\ue90b";
        public const string Arrowturningleft = "\ue963";
        public const string Arrowturningright = "\ue983";
        public const string Batteryquestionmark = "\ue95f";
        public const string Batterysparkles = "\ue960";
        public const string Batterywarning = "\ue90c";
        public const string Bed = "\ue90d";
        public const string Bluetooth = "\ue901";
        public const string Boxcogarrow = "\ue961";
        public const string Buildings = "\ue90e";
        public const string Bulletlist = "\ue90f";
        public const string Burglar = "\ue96d";
        public const string Calendar = "\ue910";
        public const string Cancel = "\ue911";
        public const string Cancelcircle = "\ue912";
        public const string Chatbubbles = "\ue95c";
        /// <summary>
        /// The unselected and selected checkbox are two separate characters, U+E96E and U+E96F.
        /// Showing a change of state means assigning the other constant, not restyling the same
        /// glyph; Radiobutton and Radiobuttonselected work the same way.
        /// </summary>
        public const string Checkbox = "\ue96e";
        public const string Checkboxselected = "\ue96f";
        public const string Checkcircle = "\ue913";
        public const string Checkcircleoutlined = "\ue914";
        public const string Checkmark = "\ue970";
        public const string Chevrondown = "\ue915";
        public const string Chevronleft = "\ue986";
        public const string Chevronright = "\ue987";
        public const string Chevronup = "\ue916";
        public const string Circle = "\ue971";
        public const string Clock = "\ue917";
        public const string Cog = "\ue95d";
        public const string Communication = "\ue984";
        public const string Cup = "\ue919";
        public const string Cyclingarrows = "\ue91a";
        public const string Devicecommunicationup = "\ue91b";
        public const string Dialpad = "\ue958";
        public const string Directions = "\ue995";
        public const string Door = "\ue972";
        public const string Doorhandleup = "\ue97e";
        public const string Doubledoors = "\ue902";
        public const string Emergency = "\ue973";
        public const string Exitfullscreen = "\ue988";
        public const string Face = "\ue91d";
        public const string Faceglasses = "\ue91e";
        public const string Fall = "\ue985";
        public const string Fire = "\ue91f";
        public const string Floppy = "\ue964";
        public const string Fontsize = "\ue981";
        public const string Footprint = "\ue920";
        public const string Fullscreen = "\ue989";
        public const string Gesture = "\ue98a";
        public const string Globe = "\ue921";
        public const string Globeoff = "\ue980";
        public const string Graphbars = "\ue922";
        public const string Hamburger = "\ue998";
        public const string Hand = "\ue923";
        public const string Handheart = "\ue924";
        public const string Handheartoutlined = "\ue925";
        public const string Handplus = "\ue926";
        public const string Handplusoutlined = "\ue927";
        public const string Handpunch = "\ue974";
        public const string Heart = "\ue928";
        public const string Heartoutlined = "\ue929";
        public const string House = "\ue92a";
        public const string Infocircle = "\ue92b";
        public const string Keysafe = "\ue903";
        public const string Knock = "\ue959";
        public const string Locationpin = "\ue92c";
        public const string Locationpincircleoutline = "\ue96c";
        /// <summary>
        /// Loggedin holds U+E99A, the highest code point in the class.
        /// </summary>
        public const string Loggedin = "\ue99a";
        public const string Login = "\ue92d";
        public const string Logout = "\ue92e";
        public const string Loudspeaker = "\ue92f";
        /// <summary>
        /// Loudspeakermute and Loudspeakeroff are distinct entries with different code points,
        /// U+E98B and U+E930, so they cannot be used in place of each other.
        /// </summary>
        public const string Loudspeakermute = "\ue98b";
        public const string Loudspeakeroff = "\ue930";
        public const string Magnifyingglass = "\ue931";
        public const string Map = "\ue98c";
        public const string Medicinecabinet = "\ue907";
        public const string Medicinecabinetcircleoutline = "\ue96b";
        public const string Megaphone = "\ue982";
        public const string Mic = "\ue932";
        public const string Micoff = "\ue933";
        public const string Minus = "\ue992";
        public const string Mobiledevicepadlock = "\ue934";
        public const string Morevertical = "\ue935";
        public const string Nfc = "\ue904";
        public const string Notepadarrowright = "\ue965";
        public const string P = "\ue994";
        public const string Padcheckmark = "\ue936";
        public const string Padlock = "\ue905";
        public const string Padlockcircleoutline = "\ue96a";
        public const string Padlockunlocked = "\ue937";
        public const string Padlockunlockedcircleoutline = "\ue969";
        public const string Padtext = "\ue938";
        public const string Paperplane = "\ue939";
        public const string Password = "\ue93a";
        public const string Pause = "\ue975";
        public const string Pausecircle = "\ue93b";
        public const string Pen = "\ue98d";
        public const string Pencircleoutline = "\ue968";
        public const string Penunderline = "\ue93c";
        public const string Person = "\ue93d";
        public const string Personoutlined = "\ue93e";
        public const string Phone = "\ue93f";
        public const string Phonecircleoutline = "\ue967";
        public const string Phonehangup = "\ue993";
        public const string Piechart = "\ue940";
        public const string Planning = "\ue997";
        public const string Play = "\ue976";
        public const string Plugcrossed = "\ue977";
        public const string Plus = "\ue941";
        public const string Pluscircleoutlined = "\ue942";
        public const string Positioncheckmark = "\ue978";
        public const string Positionplay = "\ue91c";
        public const string Positionstop = "\ue97f";
        public const string Press = "\ue95a";
        public const string Printer = "\ue98e";
        public const string Qr = "\ue906";
        public const string Questionmarkcircle = "\ue962";
        public const string Radiobutton = "\ue979";
        public const string Radiobuttonselected = "\ue97a";
        public const string Ribbon = "\ue943";
        public const string Sensor = "\ue944";
        public const string Silentmegaphone = "\ue999";
        public const string Sit = "\ue945";
        public const string Smartphoneportrait = "\ue95b";
        public const string Speechbubble = "\ue946";
        public const string Speechbubbleinfo = "\ue95e";
        public const string Speechbubbleoutlined = "\ue947";
        public const string Stop = "\ue948";
        public const string Stopsign = "\ue97b";
        /// <summary>
        /// Testicon holds U+E900, the lowest code point here. Together with Loggedin at U+E99A,
        /// this means every value lies between U+E900 and U+E99A.
        /// </summary>
        public const string Testicon = "\ue900";
        public const string Threepeople = "\ue918";
        public const string Thumbsdown = "\ue98f";
        public const string Thumbsup = "\ue949";
        public const string Timer = "\ue94a";
        public const string Trail = "\ue996";
        public const string Trashbin = "\ue94b";
        public const string Twopeople = "\ue94c";
        public const string Verticalarrows = "\ue94d";
        public const string Videocall = "\ue990";
        public const string Videocamera = "\ue94e";
        public const string Videocameracircleoutline = "\ue966";
        public const string Videocameraoff = "\ue991";
        public const string Videocameraplus = "\ue97c";
        public const string Walk = "\ue94f";
        public const string Warningtriangle = "\ue950";
        public const string Wheelchair = "\ue951";
        public const string Wifi = "\ue952";
        public const string Wifiinfo = "\ue953";
        public const string Wifioff = "\ue954";
        public const string Wrench = "\ue955";
        public const string Zoomin = "\ue956";
        /// <summary>
        /// Because these are const strings, they can also be used where C# requires constants, such
        /// as switch case labels, attribute arguments and default parameter values, as well as in
        /// ordinary string expressions.
        /// </summary>
        public const string Zoomout = "\ue957";
    }
}
