// Stand-in for the Plugin.FilePicker package: the phone's file picker, handing back the file a test or the example sets (a blank placeholder image by default).
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string fileName, byte[] dataArray)
        {
            FileName = fileName;
            DataArray = dataArray;
        }

        public string FileName { get; }
        public byte[] DataArray { get; }
    }
}

namespace Plugin.FilePicker
{
    public class CrossFilePicker
    {
        public static CrossFilePicker Current { get; set; } = new CrossFilePicker();

        // The file the user picks (null: a blank image named adjunto.jpg).
        public string FilePath { get; set; }

        // The user backs out of the picker.
        public bool Cancel { get; set; }

        // Storage access is asked for first.
        public Task<FileData> PickFile()
        {
            if (Cancel || !CrossPermissions.Current.Pedir(Permission.Storage))
                return Task.FromResult<FileData>(null);
            return Task.FromResult(FilePath == null ? new FileData("adjunto.jpg", Placeholder.Jpeg)
                : new FileData(Path.GetFileName(FilePath), File.ReadAllBytes(FilePath)));
        }
    }
}
