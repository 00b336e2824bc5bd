/*
 * Password character choice; Numbers is an alias with Numeric's value, 0.
 */
namespace SharedCore.Settings.Model
{
    public enum PasswordCharacters : int
    {
        Numeric,
        Alphanumeric,
        Numbers = Numeric
    }
}
