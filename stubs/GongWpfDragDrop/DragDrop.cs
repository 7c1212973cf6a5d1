// Stand-in for GongSolutions.Wpf.DragDrop.DragDrop from the gong-wpf-dragdrop package, which is not
// served here: the IsDropTarget and DropHandler attached properties, which route WPF's drag-over and
// drop events of the element to its IDropTarget, and the XAML namespace the package declares.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]
[assembly: XmlnsPrefix("urn:gong-wpf-dragdrop", "dd")]

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDropTarget(UIElement target)
        {
            return (bool)target.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(UIElement target, bool value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        public static IDropTarget GetDropHandler(UIElement target)
        {
            return (IDropTarget)target.GetValue(DropHandlerProperty);
        }

        public static void SetDropHandler(UIElement target, IDropTarget value)
        {
            target.SetValue(DropHandlerProperty, value);
        }

        static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.DragEnter -= OnDragOver;
            element.DragOver -= OnDragOver;
            element.Drop -= OnDrop;
            if ((bool)e.NewValue)
            {
                element.AllowDrop = true;
                element.DragEnter += OnDragOver;
                element.DragOver += OnDragOver;
                element.Drop += OnDrop;
            }
            else
            {
                element.AllowDrop = false;
            }
        }

        /// <summary>
        /// The handler decides the effects; with no handler the drag is refused.
        /// </summary>
        static void OnDragOver(object sender, DragEventArgs e)
        {
            var dropInfo = new DropInfo(e);
            GetDropHandler((UIElement)sender)?.DragOver(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        static void OnDrop(object sender, DragEventArgs e)
        {
            var dropInfo = new DropInfo(e);
            GetDropHandler((UIElement)sender)?.Drop(dropInfo);
            e.Handled = true;
        }
    }
}
