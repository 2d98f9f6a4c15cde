// Stand-in for WPF's PresentationCore at run time under Mono (which has no WPF): only the types that the add-in's
// classes hold in fields, so that those classes load. It has no members; code that uses WPF still fails here.
namespace System.Windows.Media
{
    public abstract class ImageSource { }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource { }
    public sealed class BitmapImage : BitmapSource { }
}
