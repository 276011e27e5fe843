// Stand-in for the CarouselView.FormsPlugin package: the carousel that XAML uses, as a plain view that
// lays out one view per item from its template (the pages a person swipes through).
using System.Collections;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation { Horizontal }

    public enum IndicatorsShape { Circle }

    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl),
            propertyChanged: (b, antes, ahora) => BindableLayout.SetItemsSource(((CarouselViewControl)b).Content, (IEnumerable)ahora));

        public CarouselViewControl()
        {
            // Every item is laid out at once in one StackLayout, unlike the real carousel, which
            // shows one page at a time; the settings below are ignored.
            Content = new StackLayout();
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => BindableLayout.GetItemTemplate(Content);
            set => BindableLayout.SetItemTemplate(Content, value);
        }

        public CarouselViewOrientation Orientation { get; set; }
        public Color IndicatorsTintColor { get; set; }
        public Color ArrowsTintColor { get; set; }
        public Color ArrowsBackgroundColor { get; set; }
        public Color CurrentPageIndicatorTintColor { get; set; }
        public bool ShowIndicators { get; set; }
        public bool ShowArrows { get; set; }
        public bool AnimateTransition { get; set; }
        public IndicatorsShape IndicatorsShape { get; set; }
        public int InterPageSpacing { get; set; }
    }
}
