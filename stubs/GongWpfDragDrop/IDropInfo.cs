// Stand-in for GongSolutions.Wpf.DragDrop.IDropInfo (and its DropInfo) from the gong-wpf-dragdrop
// package, which is not served here: the dragged data and the effects the handler chooses.
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropInfo
    {
        /// <summary>
        /// The dragged data; for a drag from outside the application, the WPF data object.
        /// </summary>
        object Data { get; }

        /// <summary>
        /// The effects the handler allows; None refuses the drop.
        /// </summary>
        DragDropEffects Effects { get; set; }
    }

    public class DropInfo : IDropInfo
    {
        public DropInfo(DragEventArgs e)
        {
            Data = e.Data;
            Effects = DragDropEffects.None;
        }

        public object Data { get; private set; }

        public DragDropEffects Effects { get; set; }
    }
}
