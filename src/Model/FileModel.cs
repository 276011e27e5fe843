/*
 * Wraps a file path and derives its directory, name and extension parts through Path. GetDataArray
 * and GetToBase64String read the whole file from disk on every access, so they throw if the file
 * is missing.
 */
using System;
using System.IO;

namespace DORDAVIO.Model
{
    public class FileModel
    {
        public string FilePath { get; set; }
        /// <summary>
        /// Stored separately: GetDataArray neither fills it nor reads from it.
        /// </summary>
        public byte[] DataArray { get; set; }

        public string Sw { get; set; }

        public string GetDirectoryName => Path.GetDirectoryName(FilePath);

        public string GetFileName => Path.GetFileName(FilePath);

        public string GetName => Path.GetFileNameWithoutExtension(FilePath);

        public string GetExtension => Path.GetExtension(FilePath);

        public byte[] GetDataArray => File.ReadAllBytes(FilePath);

        public string GetToBase64String => Convert.ToBase64String(File.ReadAllBytes(FilePath));
    }
}
