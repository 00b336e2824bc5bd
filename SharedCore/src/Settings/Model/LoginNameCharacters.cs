/*
 * Login name character choice; Numbers is an alias with Numeric's value, 0.
 */
namespace SharedCore.Settings.Model
{
    public enum LoginNameCharacters : int
    {
        Numeric,
        Alphanumeric,
        Numbers = Numeric
    }
}
