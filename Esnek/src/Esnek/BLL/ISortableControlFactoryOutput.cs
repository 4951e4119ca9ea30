/*
 * Outputs AddOutputsToControls adds after the unsortable ones, ordered by their SortNo.
 */
namespace Esnek.BLL
{
    public interface ISortableControlFactoryOutput
    {
        int SortNo { get; }
    }
}
