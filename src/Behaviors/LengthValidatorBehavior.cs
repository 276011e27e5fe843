/*
 * Trims an input's text as it is typed. Attaching hooks TextChanged and detaching unhooks it, so
 * the behavior only acts while it is on a control. Each change keeps only digits when IsNumeric is
 * set, then cuts the text to MaxLength.
 */
using System.Linq;
using Xamarin.Forms;

namespace DORDAVIO.Behaviors
{
    /// <summary>
    /// Keeps an input's text within MaxLength characters and, when IsNumeric, to digits only.
    /// </summary>
    public class LengthValidatorBehavior : Behavior<InputView>
    {
        public int MaxLength { get; set; }
        public bool IsNumeric { get; set; }

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            string texto = e.NewTextValue ?? "";
            if (IsNumeric)
                texto = new string(texto.Where(char.IsDigit).ToArray());
            // MaxLength is left at 0 unless it is set, and then every character is cut.
            if (texto.Length > MaxLength)
                texto = texto.Substring(0, MaxLength);
            // The text is written back only when it differs. That write raises TextChanged again,
            // but the second pass finds nothing to change. Example: MaxLength 3, IsNumeric,
            // "12a45" gives "1245" and then "124".
            if (texto != (e.NewTextValue ?? ""))
                ((InputView)sender).Text = texto;
        }
    }

    public class EntryLengthValidatorBehavior : LengthValidatorBehavior { }

    public class ClearEntryLengthValidatorBehavior : LengthValidatorBehavior { }

    public class EditorLengthValidatorBehavior : LengthValidatorBehavior { }
}
