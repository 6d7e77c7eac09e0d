/*
 * Slide axis for Widget2; Horizontal comes first here, unlike SlideDirection.
 */
namespace LionOfNemea.Core.Widgets
{
    public enum Widget2SlideDirection
    {        
        Horizontal,
        Vertical,
    }
}
