/*
 * Draws a circle whose fill and stroke both bind to CircleColor. While blinking, it toggles every
 * 500 ms between the given colour and the app's main background colour, so on each off phase the
 * circle blends into the background.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using ZalriLia.App.ViewModels;

namespace ZalriLia.App.Views.CView.Common
{

    public partial class BlinkingCircle : ContentView
    {
        bool Blink;
        bool showColor;
        Ellipse circle;
        Color strokeColor;

        /// <summary>
        /// Timer callback that flips the colour on each tick while Blink is set. Once StopBlinking
        /// clears Blink, returning false ends the timer on its next tick.
        /// </summary>
        private bool DoBlink()
        {
            if (Blink)
            {
                if (showColor)
                {
                    HideColor();
                }
                else
                {
                    ShowColor();
                }
            }
            return Blink;
        }
        public void ShowColor()
        {
            showColor = true;
            CircleColor = new SolidColorBrush(strokeColor);
            OnPropertyChanged("CircleColor");
        }

        public void HideColor()
        {
            showColor = false;
            CircleColor = new SolidColorBrush(AppViewModel.MainBackgroundColorStatic);
            OnPropertyChanged("CircleColor");
        }

        public void StartBlinking()
        {
            // The guard keeps repeated calls from starting extra timers. ShowColor runs first so
            // the circle is visible at once rather than after the first 500 ms.
            if (!Blink)
            {
                Blink = true;
                ShowColor();
                Device.StartTimer(TimeSpan.FromMilliseconds(500), DoBlink);
            }
        }

        public void StopBlinking()
        {
            if (Blink)
            {
                HideColor();
                Blink = false;
            }
        }

        /// <summary>
        /// Plain auto-property; ShowColor and HideColor raise its change themselves so the bound
        /// ellipse repaints.
        /// </summary>
        public Brush CircleColor { get; set; }

        public BlinkingCircle(double diameter, Color color)
        {
            strokeColor = color;
            circle = new Ellipse();
            circle.WidthRequest = diameter;
            circle.HeightRequest = diameter;
            circle.Fill = new SolidColorBrush(AppViewModel.MainBackgroundColorStatic);
            circle.Stroke = new SolidColorBrush(AppViewModel.MainBackgroundColorStatic);
            circle.BindingContext = this;
            circle.SetBinding(Shape.StrokeProperty, new Binding("CircleColor"));
            circle.SetBinding(Shape.FillProperty, new Binding("CircleColor"));
            Content = circle;
        }
    }
}
