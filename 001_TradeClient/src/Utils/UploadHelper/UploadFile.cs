using System.IO;

namespace TradeClient.Utils.UploadHelper
{
    /// <summary>
    /// A file part of a multipart upload; HttpUploadHelper names an empty FieldName itself.
    /// </summary>
    public class UploadFile
    {
        public UploadFile(Stream data, string fileName, string contentType)
        {
            Data = data;
            FileName = fileName;
            ContentType = contentType;
        }

        public string FieldName { get; set; }

        public string FileName { get; private set; }

        public string ContentType { get; private set; }

        public Stream Data { get; private set; }
    }
}
