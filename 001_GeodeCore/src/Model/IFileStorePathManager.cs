namespace Geode.Core.Model
{
    /// <summary>
    /// Where a geometry file store writes: the folder, the file name and the extension.
    /// </summary>
    public interface IFileStorePathManager
    {
        string Extension { get; }

        string Filename { get; set; }

        string Path { get; }
    }
}
