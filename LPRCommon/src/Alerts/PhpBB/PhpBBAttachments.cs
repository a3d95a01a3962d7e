/*
 * One file to upload with a forum post: the file name used in the [attachment=n] tag, a label, the
 * MIME type and the file bytes.
 */
namespace LPRCommon.Alerts.PhpBB
{
    public class PhpBBAttachments
    {
        public string Filename;
        public string Name;
        public string MimeType;
        public byte[] FileContents;

        public PhpBBAttachments()
        {
            Filename = "";
            Name = "";
            MimeType = "application/octet-stream";
            FileContents = null;
        }
    }
}
