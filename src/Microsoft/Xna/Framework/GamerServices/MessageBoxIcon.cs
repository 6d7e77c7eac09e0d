using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Values are set explicitly, so reordering the members keeps their numbers.
    /// </summary>
    public enum MessageBoxIcon
    {
        // Summary:
        //     An alert message icon.
        Alert = 0,
        //
        // Summary:
        //     An error message icon.
        Error = 1,
        //
        // Summary:
        //     No icon.
        None = 2,
        //
        // Summary:
        //     A warning message icon.
        Warning = 3
    }
}
