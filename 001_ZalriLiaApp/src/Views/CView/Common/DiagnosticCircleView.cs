/*
 * Draws a ringed indicator from two concentric ellipses stacked in one grid cell. The outer one's
 * stroke binds to BorderColor and the inner one's fill binds to FillingColor. Both properties
 * raise change notifications, so callers can recolour the circle later through SetBorderColor and
 * SetFillingColor. The inner circle shows only while the view is enabled.
 */
using ZalriLia.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace ZalriLia.App.Views.CView.Common
{
    public class DiagnosticCircleView : ContentView
    {
        private Brush _Border;
        private Brush _Fill;

        /// <summary>
        /// The setter raises the change itself. The outer ellipse's stroke binds to this property
        /// name, so renaming it breaks that binding.
        /// </summary>
        public Brush BorderColor
        {
            get { return _Border; }
            set
            {
                _Border = value;
                OnPropertyChanged("BorderColor");
            }
        }

        public Brush FillingColor
        {
            get { return _Fill; }
            set
            {
                _Fill = value;
                OnPropertyChanged("FillingColor");
            }
        }

        public void SetBorderColor( Color color )
        {
            BorderColor = new SolidColorBrush( color );
        }

        public void SetFillingColor( Color color )
        {
            FillingColor = new SolidColorBrush( color );
        }

        private Ellipse outerCircle;
        private Ellipse innerCircle;

        /// <summary>
        /// offset is how much smaller the inner circle is. With diameter 20 and the default 2.0,
        /// the inner ellipse is 18 across, leaving a 1-unit band of the outer circle visible on
        /// each side.
        /// </summary>
        public DiagnosticCircleView( double diameter, Color borderColor, Color fillingColor, double offset = 2.0 )
        {
            var grid = new Grid
            {
                MinimumHeightRequest = diameter,
                MinimumWidthRequest = diameter,
                HeightRequest = diameter,
                WidthRequest = diameter,
                BackgroundColor = Color.Transparent,
                Padding = 1
            };

            //  Outer Circle

            outerCircle = new Ellipse()
            {
                WidthRequest = diameter,
                HeightRequest = diameter,
                Fill = new SolidColorBrush( AppViewModel.MainBackgroundColorStatic ),
                Stroke = new SolidColorBrush( AppViewModel.MainBackgroundColorStatic ),
                BindingContext = this
            };
            outerCircle.SetBinding( Shape.StrokeProperty, new Binding( "BorderColor" ) );
            outerCircle.VerticalOptions = LayoutOptions.Center;
            outerCircle.HorizontalOptions = LayoutOptions.Center;

            // Called after the binding is set, so the initial colour reaches the stroke through
            // it.
            SetBorderColor( borderColor );

            grid.Children.Add( outerCircle, 0, 0 );

            //  Inner Circle

            innerCircle = new Ellipse
            {
                WidthRequest = ( diameter - offset ),
                HeightRequest = ( diameter - offset ),
                Fill = new SolidColorBrush( AppViewModel.MainBackgroundColorStatic ),
                Stroke = new SolidColorBrush( AppViewModel.MainBackgroundColorStatic ),
                BindingContext = this
            };
            innerCircle.SetBinding( Shape.FillProperty, new Binding( "FillingColor" ) );
            innerCircle.VerticalOptions = LayoutOptions.Center;
            innerCircle.HorizontalOptions = LayoutOptions.Center;
            innerCircle.BindingContext = this;
            // Binding to this view's own IsEnabled hides the inner fill when the view is disabled,
            // leaving only the ring.
            innerCircle.SetBinding( IsVisibleProperty, new Binding( "IsEnabled" ) );

            SetFillingColor( fillingColor );

            // Added after the outer circle into the same cell, so it draws on top.
            grid.Children.Add( innerCircle, 0, 0 );

            Content = grid;
        }

    }
}
