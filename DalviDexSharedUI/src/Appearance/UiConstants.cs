namespace DalviDexSharedUI.Appearance
{
    public static class UiConstants
    {
        /// <summary>
        /// A cross sign (the instruction videos menu gives it as its action sheet's description).
        /// </summary>
        public const string CrossIconString = "\u2715";
    }
}
