// Stand-in for Syncfusion.SfPopupLayout.XForms (Syncfusion.XForms.PopupLayout): SfPopupLayout as a
// plain Xamarin.Forms ContentView that shows its PopupView's content while open.
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public enum AppearanceMode
    {
        OneButton,
        TwoButton
    }

    public enum AnimationMode
    {
        SlideOnTop
    }

    /// <summary>
    /// Show makes the PopupView's ContentTemplate the content, Dismiss takes it away; the
    /// PopupView and that content bind against the layout's BindingContext.
    /// </summary>
    public class SfPopupLayout : ContentView
    {
        private PopupView _PopupView;

        public PopupView PopupView
        {
            get => _PopupView;
            set
            {
                _PopupView = value;
                value.Parent = this;
                SetInheritedBindingContext(value, BindingContext);
            }
        }

        public bool IsOpen { get; private set; }

        public bool StaysOpen { get; set; }

        /// <summary>
        /// isFullScreen is ignored here. Show puts the template's view in as the layout's own
        /// Content, and Dismiss empties it, whereas Syncfusion keeps the layout's Content and shows
        /// the popup above it.
        /// </summary>
        public void Show(bool isFullScreen = false)
        {
            Content = PopupView?.ContentTemplate?.CreateContent() as View;
            IsOpen = true;
        }

        public void Dismiss()
        {
            Content = null;
            IsOpen = false;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_PopupView != null)
            {
                SetInheritedBindingContext(_PopupView, BindingContext);
            }
        }
    }

    /// <summary>
    /// No header, footer or buttons are drawn, so nothing here runs AcceptCommand or
    /// DeclineCommand; Syncfusion runs them when its footer buttons are tapped.
    /// </summary>
    public class PopupView : View
    {
        public static readonly BindableProperty AcceptCommandProperty = BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(PopupView));

        public static readonly BindableProperty DeclineCommandProperty = BindableProperty.Create(nameof(DeclineCommand), typeof(ICommand), typeof(PopupView));

        public static readonly BindableProperty AcceptButtonTextProperty = BindableProperty.Create(nameof(AcceptButtonText), typeof(string), typeof(PopupView));

        public static readonly BindableProperty DeclineButtonTextProperty = BindableProperty.Create(nameof(DeclineButtonText), typeof(string), typeof(PopupView));

        public ICommand AcceptCommand
        {
            get => (ICommand)GetValue(AcceptCommandProperty);
            set => SetValue(AcceptCommandProperty, value);
        }

        public ICommand DeclineCommand
        {
            get => (ICommand)GetValue(DeclineCommandProperty);
            set => SetValue(DeclineCommandProperty, value);
        }

        public string AcceptButtonText
        {
            get => (string)GetValue(AcceptButtonTextProperty);
            set => SetValue(AcceptButtonTextProperty, value);
        }

        public string DeclineButtonText
        {
            get => (string)GetValue(DeclineButtonTextProperty);
            set => SetValue(DeclineButtonTextProperty, value);
        }

        public DataTemplate ContentTemplate { get; set; }

        public bool ShowHeader { get; set; } = true;

        public bool ShowFooter { get; set; } = true;

        public AppearanceMode AppearanceMode { get; set; }

        public AnimationMode AnimationMode { get; set; }
    }
}

namespace Syncfusion.SfPopupLayout.XForms
{
    /// <summary>
    /// Not used: SwitchLabelSettingView.cs imports this namespace, and a namespace exists only
    /// while it holds a type.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}
