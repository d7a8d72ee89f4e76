// Stand-in for Xceed.Wpf.Toolkit.MaskedTextBox (Extended WPF Toolkit, not served by any registry):
// a TextBox with the Mask, Value and IsMaskCompleted members that the screens use.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Caja de texto con máscara (0 = dígito, el resto literales, como MaskedTextProvider).
    /// </summary>
    public class MaskedTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(MaskedTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((TextBox)d).Text = e.NewValue == null ? string.Empty : e.NewValue.ToString()));

        /// <summary>Máscara del texto; vacía acepta cualquier texto.</summary>
        public string Mask { get; set; }

        /// <summary>Valor de la caja: el texto escrito.</summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>Indica si el texto llena todas las posiciones requeridas de la máscara.</summary>
        public bool IsMaskCompleted
        {
            get
            {
                if (string.IsNullOrEmpty(Mask))
                    return true;
                MaskedTextProvider proveedor = new MaskedTextProvider(Mask);
                return proveedor.Set(Text ?? string.Empty) && proveedor.MaskCompleted;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!Equals(Value, Text))
                Value = Text;
        }
    }
}
