/*
 * Builds its content in code: a small white label inside a rounded, shadowless frame. The frame's
 * background and the label's text are both bound to this view's own properties.
 */
using Xamarin.Forms;

namespace DORDAVIO.View.Control
{
    /// <summary>
    /// Small round counter (Text) on a BadgeColor background, shown over a menu icon.
    /// </summary>
    public class BadgeView : Frame
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(BadgeView));
        public static readonly BindableProperty BadgeColorProperty = BindableProperty.Create(nameof(BadgeColor), typeof(Color), typeof(BadgeView), Color.Default);

        public BadgeView()
        {
            Padding = 4;
            CornerRadius = 10;
            HasShadow = false;
            // The bindings use source: this, so they never read BindingContext and keep working
            // whatever context a parent page sets.
            SetBinding(BackgroundColorProperty, new Binding(nameof(BadgeColor), source: this));
            var etiqueta = new Label { TextColor = Color.White, FontSize = 10 };
            // Text reaches the label only through this binding. Setting the Label directly would
            // be replaced by the next change to Text.
            etiqueta.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Content = etiqueta;
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color BadgeColor { get => (Color)GetValue(BadgeColorProperty); set => SetValue(BadgeColorProperty, value); }
    }
}
