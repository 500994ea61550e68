/*
 * Lets a type inside this assembly take a pick-list item as its selection.
 */
namespace Geode.Core.ViewModel
{
    internal interface ISelectableFromPickListItem
    {
        void Select(PickListItemViewModel item);
    }
}
