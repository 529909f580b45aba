/*
 * Popup list item for a warning. Title and ToolTip hold the warning's heading and description, and
 * both are set through SetProperty.
 */
using ZalriLia.App.Views.Popup;

namespace ZalriLia.App.Models.Devices
{
 public class Warning : BaseModel, IPopUpListItem
 {

  private string _WarningTitle;
  private string _WarningDescription;
  
  public string Title { get => _WarningTitle; set => SetProperty(ref _WarningTitle, value); }
  public string ToolTip { get => _WarningDescription; set => SetProperty(ref _WarningDescription, value); }
 }
}
