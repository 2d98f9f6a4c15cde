// Stand-in for the host's ribbon library (Autodesk.Windows): the ribbon, its tabs, panels and items, as plain lists and properties.
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        // The host's ribbon; tabs made through the host API appear here with the tab name as Id.
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
        public bool IsVisible { get; set; }
        public bool IsEnabled { get; set; }
        public Brush CustomPanelBackground { get; set; }
        public int ResizeItemWidthPriority { get; set; }
        public int ChangeImageSizePriority { get; set; }
        public RibbonResizeStyles ResizeStyle { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string UID { get; set; }
        public object Tag { get; set; }
        public bool IsSlideOutPanelVisible { get; set; }
        public RibbonItem DialogLauncher { get; set; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }

    public class RibbonSubPanelSource : RibbonPanelSource
    {
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public object ToolTip { get; set; }
        public bool IsToolTipEnabled { get; set; }
        public bool ShowToolTipOnDisabled { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsVisible { get; set; }
        public double Width { get; set; }
        public double MinWidth { get; set; }
        public double Height { get; set; }
        public RibbonItemSize Size { get; set; }
        public RibbonResizeStyles ResizeStyle { get; set; }
    }

    public class RibbonRowPanel : RibbonItem
    {
        public RibbonSubPanelSource Source { get; set; }
    }

    public class RibbonLabel : RibbonItem
    {
    }

    public class RibbonCombo : RibbonItem
    {
        public double ResizableBoxWidth { get; set; }
        public Binding ItemsSourceBinding { get; set; }
        public Binding ItemTemplateTextBinding { get; set; }
        public object Current { get; set; }
    }

    public enum RibbonItemSize { Large = 1 }

    [System.Flags]
    public enum RibbonResizeStyles { }
}
