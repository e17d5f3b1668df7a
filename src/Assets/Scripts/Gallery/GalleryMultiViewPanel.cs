/// <summary>
/// Fading canvas for the gallery grid view, holding a link back to its GalleryModel.
/// </summary>
public class GalleryMultiViewPanel : BasicCanvasFader
{
    public GalleryModel model;
}
