using System.IO;

namespace AlvaRen.Utils
{
    /// <summary>
    /// A local file found for upload; its text is the file's path.
    /// </summary>
    public class sftpFile
    {
        public sftpFile(string path)
        {
            File = new FileInfo(path);
        }

        public FileInfo File { get; }

        public bool IsBusy { get; set; }

        public override string ToString() => File.FullName;
    }
}
