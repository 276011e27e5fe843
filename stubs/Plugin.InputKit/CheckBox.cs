// Stand-in for the Plugin.InputKit package: the check box that XAML uses, as a plain view.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : View
    {
        public enum CheckType { Cross }

        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CheckBox)b).CheckChanged?.Invoke(b, EventArgs.Empty));

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text { get; set; }
        public CheckType Type { get; set; }
        public Color Color { get; set; }
        public Color TextColor { get; set; }

        // Raised on every change of IsChecked (a tap toggles it).
        public event EventHandler CheckChanged;
    }
}
