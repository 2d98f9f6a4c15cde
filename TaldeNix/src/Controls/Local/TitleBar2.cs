/*
 * Supplies a custom window title bar whose look comes from a style keyed by its own type, with
 * Title2 and Icon2 held in dependency properties. Dragging and the close button act on a window
 * only when the bar sits in that window's template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Controls.Local
{
    public class TitleBar2 : Control
    {
        private ImageButton closeButton;
        
        public TitleBar2()
        {
            this.MouseLeftButtonDown += OnTitleBarLeftButtonDown;
            this.MouseDoubleClick += TitleBar_MouseDoubleClick;
            this.Loaded += TitleBar_Loaded;
        }

        private void TitleBar_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void TitleBar_Loaded(object sender, RoutedEventArgs e)
        {
            // The applied template must hold an ImageButton named CloseButton, and the lookup
            // waits for Loaded so the template is in place.
            closeButton = (ImageButton)Template.FindName("CloseButton", this);
            closeButton.Click += CloseButton_Click;
        }

        public static readonly DependencyProperty TitleProperty = 
            DependencyProperty.Register(nameof(Title2), typeof(string), typeof(TitleBar2));

        public static readonly DependencyProperty IconProperty = 
            DependencyProperty.Register(nameof(Icon2), typeof(ImageSource), typeof(TitleBar2));

        static TitleBar2()
        {
            // Makes WPF use the default style keyed by this type instead of the base Control
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TitleBar2),
                new FrameworkPropertyMetadata(typeof(TitleBar2)));
        }

        private void OnTitleBarLeftButtonDown(object sender, MouseEventArgs e)
        {
            // DragMove needs the left button held down, which this event assures.
            if (TemplatedParent is Window window)
            {
                window.DragMove();
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (TemplatedParent is Window window)
            {
                window.Close();
            }
        }

        public string Title2
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ImageSource Icon2
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
