using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.V2;

namespace ZalriLia.App.Views.CView.V2.Widgets
{
  [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
  public partial class ParameterRowDataView : Views.CView.V2.Widgets.BaseParameterView
  {

    #region Properties

    /// <summary>
    /// Propiedad para poder mostrar u ocultar el separador superior.
    /// </summary>
    public static readonly BindableProperty SplitterVisibleProperty = BindableProperty.Create(
      propertyName: nameof(SplitterVisible), returnType: typeof(bool), declaringType: typeof(ParameterRowDataView),
      defaultValue: true,
      propertyChanged: OnParameterChanged);

    /// <summary>
    /// Indica si el separador superior es visible
    /// </summary>
    public bool SplitterVisible
    {
      get => (bool)GetValue(SplitterVisibleProperty);
      set => SetValue(SplitterVisibleProperty, value);
    }

    #endregion


    #region Constructor

    public ParameterRowDataView()
    {
      InitializeComponent();
    }


    #endregion


    #region Methods

    /// <summary>
    /// Implementación de método virtual. Será cada widget que lo implemente, para crearse el ParameterViewModel 
    /// </summary>
    protected override IParameterViewModel GetViewModel()
    {
      // With no parameter name, or when data comes from the view, the row builds its own view
      // model with transparent enabled and disabled colours; otherwise it returns null.
      if (string.IsNullOrWhiteSpace(ParameterName) || ParameterDataFrom == eParameterViewDataFrom.View)
      {
        return new ParameterViewModel<object>
        {
          DisabledColor = Color.Transparent,
          EnabledColor = Color.Transparent
        };
      }
      else return null;
    }

    /// <summary>
    /// Método que se ejecuta cuando cambia la visibilidad del separador
    /// </summary>
    private static void OnParameterChanged(BindableObject bindable, object oldValue, object newValue)
    {
      // The callback is registered only by this view's property, so the bindable is expected to be
      // a ParameterRowDataView.
      ParameterRowDataView b = bindable as ParameterRowDataView;

      // Only a bool value is applied; any other value leaves the splitter's visibility unchanged.
      if (newValue is bool)
      {
        // Hiding the splitter does not collapse its grid row, which keeps its fixed height of 2.
        b.splitter.IsVisible = (bool)newValue;
      }
    }

    #endregion
  }
}
