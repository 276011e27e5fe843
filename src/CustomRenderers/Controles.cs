using Xamarin.Forms;

namespace DORDAVIO.CustomRenderers
{
    /// <summary>
    /// Entry whose clear button the phone's renderer adds.
    /// </summary>
    public class ClearEntry : Entry
    {
    }

    /// <summary>
    /// Picker styled by the phone's renderer.
    /// </summary>
    public class CustomPicker : Picker
    {
    }

    /// <summary>
    /// Label whose Html the phone's renderer shows as formatted text.
    /// </summary>
    public class HtmlLabel : Label
    {
        public static readonly BindableProperty HtmlProperty = BindableProperty.Create(nameof(Html), typeof(string), typeof(HtmlLabel));

        public string Html { get => (string)GetValue(HtmlProperty); set => SetValue(HtmlProperty, value); }
    }

    /// <summary>
    /// Frame with a shadow of the given Elevation, drawn by the phone's renderer.
    /// </summary>
    public class MaterialFrame : Frame
    {
        public static readonly BindableProperty ElevationProperty = BindableProperty.Create(nameof(Elevation), typeof(float), typeof(MaterialFrame), 0f);

        public float Elevation { get => (float)GetValue(ElevationProperty); set => SetValue(ElevationProperty, value); }
    }
}
