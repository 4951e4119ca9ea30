/*
 * How a zone was put on the clipboard: PasteZone copies a Copy zone and moves a Cut one.
 */
namespace Esnek.BLL
{
    public enum ClipboardOperationTypes
    {
        Copy, Cut
    }
}
