/*
 * Reads one file whose stream is opened in the constructor. It can stream the file in 16 KB chunks
 * into an IOutputStream, or return it as a byte array, as one string or as lines. The stream lets
 * other handles read and write the file meanwhile, and every read method disposes it, so each
 * instance supports one read call. Text results are normalized to Unicode form C, and the line
 * readers can strip double quotes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;

namespace Quanotra.Synchro.Utility.IO.Platform.Win32;

/// <summary>
/// Class that represent a reader of files
/// </summary>
public class FileReader : IFileReader
{
    private readonly string path;

    private readonly FileStream file;

    public FileReader(string path)
    {
        this.path = path;
        // Because the file is opened here, a missing or inaccessible file throws at construction,
        // before any read method is called.
        this.file = new FileStream(this.path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
    }

    /// <summary>
    /// Copies the file content to the given output stream, then closes both.
    /// </summary>
    public async Task CopyTo(IOutputStream output)
    {
        if (output == null)
        {
            throw new ArgumentNullException(nameof(output));
        }

        var buffer = new byte[16 * 1024];
        // The stream is disposed on leaving, also when a read or write throws, so this reader
        // serves a single call of any of its read methods.
        using var file = this.file;
        while (true)
        {
            var nRead = await this.file.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
            if (nRead == 0)
            {
                break;
            }

            await output.Write(buffer, nRead).ConfigureAwait(false);
        }

        await output.FlushAndClose().ConfigureAwait(false);
    }

    public async Task<byte[]> ReadFileData()
    {
        byte[] data;
        using (var fs = this.file)
        {
            data = new byte[fs.Length];
            // The array is sized from the file length and filled by a single read call.
            await fs.ReadAsync(data, 0, (int)fs.Length).ConfigureAwait(false);
        }

        return data;
    }

    /// <summary>
    /// Reads the whole file as text.
    /// </summary>
    /// <param name="encoding">The encoding.</param>
    /// <returns>The normalized text.</returns>
    public async Task<string> ReadFile(Encoding encoding = null)
    {
        encoding ??= new UTF8Encoding(false);
        var data = string.Empty;
        if (File.Exists(this.path))
        {
            // The encoding is only a default; the reader may still switch to the encoding shown by
            // a byte order mark at the start of the file.
            using var sr = new StreamReader(this.file, encoding);
            data = await sr.ReadToEndAsync().ConfigureAwait(false);
        }

        return data.Normalize();
    }

    public async Task<IEnumerable<string>> ReadLines(Encoding encoding = null, bool replace = true)
    {
        encoding ??= new UTF8Encoding(false);
        var data = new List<string>();
        if (File.Exists(this.path))
        {
            using var sr = new StreamReader(this.file, encoding);
            string line;
            while ((line = await sr.ReadLineAsync().ConfigureAwait(false)) != null)
            {
                var sline = line.Normalize();
                if (replace)
                {
                    // Every double quote is removed, not only those at the ends, e.g. "a","b"
                    // becomes a,b.
                    sline = sline.Replace("\"", "");
                }

                data.Add(sline);
            }
        }

        return data;
    }

    public IEnumerable<string> ReadLineByLine(Encoding encoding = null, bool replace = true)
    {
        encoding ??= new UTF8Encoding(false);
        // As an iterator, this body runs only once enumeration starts, and the stream is disposed
        // when enumeration finishes or the enumerator is disposed.
        if (File.Exists(this.path))
        {
            using var sr = new StreamReader(this.file, encoding);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                var sline = line.Normalize();
                if (replace)
                {
                    sline = sline.Replace("\"", "");
                }

                yield return sline;
            }
        }
    }
}
