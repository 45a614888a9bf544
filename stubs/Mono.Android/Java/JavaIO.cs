// Stand-in for Mono.Android's Java.IO.File (no Android here): a path in the device's storage.
namespace Java.IO
{
    public class File
    {
        public static readonly string Separator = "/";

        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }
}
