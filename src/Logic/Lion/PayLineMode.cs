/*
 * Win evaluation mode for the Lion game: Lines or Ways.
 */
namespace LionOfNemea.Logic.Lion
{
    public enum PayLineMode
    {
        Lines,
        Ways
    }
}
