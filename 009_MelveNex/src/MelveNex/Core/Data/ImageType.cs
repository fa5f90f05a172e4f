/*
 * Image kinds with aliases. SpaceMetaThumbnail follows User (UserImage, 3) and so gets 4.
 */
namespace MelveNex.Core.Data
{
    public enum ImageType
    {
        screenshot,
        ViewBlock,
        QRCode,
        UserImage,
        QrCode = QRCode,
        View = ViewBlock,
        User = UserImage,
        SpaceMetaThumbnail,
    }
}
