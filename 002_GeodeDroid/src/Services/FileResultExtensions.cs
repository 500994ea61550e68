/*
 * Copies a picked file's content into the app cache and returns the path of the copy. Both
 * FileResult overloads funnel into the stream-based overload, which uses the result's own name
 * unless another name is given.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SELVEREN.Common.Core.IO;
using Microsoft.Maui.Storage;

namespace Geode.Droid.Services
{
    static class FileResultExtensions
    {
        static readonly DirectoryPath FileResultCacheDirectory =
            new DirectoryPath(FileSystem.CacheDirectory).Combine("file-results");

        public static Task<FilePath?> GetFilePath(this FileResult fileResult)
        {
            return GetFilePath(fileResult, fileResult.FileName);
        }

        public static Task<FilePath?> GetFilePath(this FileResult fileResult, string? fileName)
        {
            return GetFilePath(fileResult.OpenReadAsync, fileName);
        }

        public static async Task<FilePath?> GetFilePath(
            Func<Task<Stream>> openReadAsync,
            string? fileName)
        {
            // A random folder per call keeps two picks with the same name apart, e.g. data.csv
            // becomes file-results/<random>/data.csv.
            var outputFilePath = FileResultCacheDirectory
                                .Combine(Path.GetRandomFileName())
                                .CombineWithFilePath(fileName);

            outputFilePath.Parent.Touch();

            using var sourceStream = await openReadAsync().ConfigureAwait(false);
            // FileMode.Create replaces any existing file. ConfigureAwait(false) means the copy may
            // finish off the UI thread.
            using var outputStream = new FileStream(
                (string)outputFilePath,
                FileMode.Create,
                FileAccess.ReadWrite,
                FileShare.None);

            await sourceStream.CopyToAsync(outputStream).ConfigureAwait(false);

            return outputFilePath;
        }
    }
}
