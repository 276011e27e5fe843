/*
 * Describes one upload piece: whether the upload is single-chunk, the total size, an upload id,
 * this chunk's index and the chunk count.
 */
namespace DORDAVIO.Model
{
    public class FileMetadata
    {
        public bool IsSingleChunkUpload { get; set; }

        public int TotalFileSize { get; set; }

        public string UploadID { get; set; }

        public int ChunkIndex { get; set; }

        public int TotalChunks { get; set; }
    }
}
