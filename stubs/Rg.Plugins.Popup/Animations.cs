// Stand-in for the Rg.Plugins.Popup package: the popup animations that XAML sets (nothing is animated here).
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>
    /// Only two positions here; the package also offers Right, Top and Bottom.
    /// </summary>
    public enum MoveAnimationOptions { Center, Left }
}

namespace Rg.Plugins.Popup.Animations
{
    public class MoveAnimation : BindableObject
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }

    public class ScaleAnimation : MoveAnimation
    {
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
    }
}
