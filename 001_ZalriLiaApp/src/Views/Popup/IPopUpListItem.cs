/*
 * An entry for a popup list, with a settable title and tooltip.
 */
namespace ZalriLia.App.Views.Popup
{
    public interface IPopUpListItem
    {
        string Title { get; set; }
        string ToolTip { get; set; }
    }
}
