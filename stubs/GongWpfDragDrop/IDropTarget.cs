// Stand-in for GongSolutions.Wpf.DragDrop.IDropTarget from the gong-wpf-dragdrop package, which is
// not served here: the two calls GeneralUI's drop handler implements.
namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// A drop handler: DragOver sets IDropInfo.Effects to accept or refuse what is dragged, and
    /// Drop takes it.
    /// </summary>
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }
}
