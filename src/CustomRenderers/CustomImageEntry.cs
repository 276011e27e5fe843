/*
 * Adds four bindable properties to an Entry. Each property wrapper only reads and writes its
 * BindableProperty, so bindings, styles and direct sets all share one stored value.
 */
using Xamarin.Forms;

namespace DORDAVIO.CustomRenderers
{
    /// <summary>
    /// Entry with an icon (Image, ImageWidth by ImageHeight) and an underline in LineColor,
    /// drawn by the phone's renderer.
    /// </summary>
    public class CustomImageEntry : Entry
    {
        /// <summary>
        /// Image has no default and stays null until XAML or a binding sets it.
        /// </summary>
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(CustomImageEntry));
        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(CustomImageEntry), Color.Default);
        /// <summary>
        /// Height and width each default to 40 when left unset.
        /// </summary>
        public static readonly BindableProperty ImageHeightProperty = BindableProperty.Create(nameof(ImageHeight), typeof(int), typeof(CustomImageEntry), 40);
        public static readonly BindableProperty ImageWidthProperty = BindableProperty.Create(nameof(ImageWidth), typeof(int), typeof(CustomImageEntry), 40);

        /// <summary>
        /// The wrappers add no logic, so calling SetValue on these BindableProperty fields directly
        /// has the same effect.
        /// </summary>
        public string Image { get => (string)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }
        public Color LineColor { get => (Color)GetValue(LineColorProperty); set => SetValue(LineColorProperty, value); }
        public int ImageHeight { get => (int)GetValue(ImageHeightProperty); set => SetValue(ImageHeightProperty, value); }
        public int ImageWidth { get => (int)GetValue(ImageWidthProperty); set => SetValue(ImageWidthProperty, value); }
    }
}
