/*
 * A WPF button whose content is an Image built from the Image dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Controls.Local
{
    /// <summary>
    /// Кнопка-картинка (кнопка закрытия "CloseButton" в шаблоне TitleBar2): показывает Image.
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// A change of the value replaces Content with a new Image, overwriting content set
        /// directly; a null source still gives an empty Image.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register(nameof(Image), typeof(ImageSource), typeof(ImageButton),
                new PropertyMetadata(null, (d, e) => ((ImageButton)d).Content = new Image { Source = (ImageSource)e.NewValue }));

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }
    }
}
