/*
 * Result of a modal menu dialog, with mrNone as the zero value.
 */
namespace LionOfNemea.UI.Menu
{
    public enum ModalResult
    {        
        mrNone,
        mrYes,
        mrNo,
        mrOk,
        mrContact,
    }

}
