/*
 * Kinds of image a camera sends; with no DataContract, the member names are the XML values.
 */
namespace CLE.External.Api.Contracts.CommonTypes {
    /// <summary>
    /// Supported image types in CLE-API
    /// </summary>
    public enum ImageType {
        platePatch,
        ANPRImage,
        overviewImage,
        contextImage,
        contextOverviewImage,
    }
}
