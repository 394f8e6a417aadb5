/*
 * Writes a file through one stream opened at construction, after creating any missing parent
 * folder. For a .json path the bytes go to a sibling file with '~' appended. Release then copies
 * that file over the real path and deletes it, unless moveOnRelease is false. Each write is
 * bracketed by Enter and Release, which use an Interlocked flag to reject overlapping calls. Once
 * FlushAndClose has closed the stream, isOpen is false and later writes throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Synchro.Utility.IO.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;

namespace Quanotra.Synchro.Utility.IO.Platform.Win32;

/// <summary>
/// The file writer.
/// </summary>
public sealed class FileWriter : IFileWriter, IOutputStream
{
    private readonly string originalPath;
    private readonly string path;

    private readonly FileStream file;

    private int recursion;

    private bool isOpen;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileWriter" /> class.
    /// </summary>
    /// <param name="path">The path.</param>
    public FileWriter(string path)
    {
        CreateMissingDirectory(path);
        this.originalPath = path;

        // The comparison is case sensitive, so a .JSON path is written in place.
        if (System.IO.Path.GetExtension(path) == ".json")
        {
             this.path = path + "~";
             // File.OpenWrite keeps existing content, so old bytes past the new data remain unless
             // Truncate runs first.
             this.file = File.OpenWrite(this.path);
        }
        else
        {
            this.path = path;
            this.file = File.OpenWrite(this.path);
        }

        this.isOpen = true;
    }

    public async Task Write(byte[] buffer, int length)
    {
        if (!this.isOpen)
        {
            throw new ObjectDisposedException("file", "Write: FileWriter has been closed");
        }

        this.Enter();
        await this.file.WriteAsync(buffer, 0, length).ConfigureAwait(false);

        this.Release();
    }

    public async Task WriteFile(string body, bool moveOnRelease, Encoding encoding = null)
    {
        if (body == null)
        {
            throw new ArgumentNullException(nameof(body));
        }

        if (!this.isOpen)
        {
            throw new ObjectDisposedException("file", "WriteFile: FileWriter has been closed");
        }

        this.Enter();
        // Truncating first drops the old content; without it, writing 40 bytes over a 100-byte
        // file would leave the last 60.
        await this.Truncate().ConfigureAwait(false);
        await this.file.FlushAsync().ConfigureAwait(false);
        // GetBytes never adds a byte order mark, so the default writes UTF-8 without one.
        var bytes = encoding == null ? Encoding.UTF8.GetBytes(body) : encoding.GetBytes(body);

        await this.file.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);

        this.Release(moveOnRelease);
    }

    public async Task WriteLines(IEnumerable<string> body, bool moveOnRelease, Encoding encoding = null)
    {
        if (body == null)
        {
            throw new ArgumentNullException(nameof(body));
        }

        var data = new StringBuilder();

        foreach (var line in body)
        {
            // AppendLine ends every line, the last one included, with Environment.NewLine.
            data.AppendLine(line);
        }

        await this.WriteFile(data.ToString(), moveOnRelease, encoding).ConfigureAwait(false);
    }

    public Task Truncate()
    {
        if (!this.isOpen)
        {
            throw new ObjectDisposedException("file", "Write: FileWriter has been closed");
        }

        this.file.SetLength(0);

        return Task.CompletedTask;
    }

    public async Task FlushAndClose()
    {
        if (!this.isOpen)
        {
            throw new ObjectDisposedException("file", "FlushAndClose: FileWriter has been closed");
        }

        this.Enter();
        await this.file.FlushAsync().ConfigureAwait(false);
        this.isOpen = false;
        this.file.Close();
        this.file.Dispose();
        // Release runs after the stream is closed, so a .json copy sees all flushed bytes.
        this.Release();
    }

    /// <summary>
    /// The enter.
    /// </summary>
    /// <exception cref="InvalidOperationException">WriteCorrupted.</exception>
    private void Enter()
    {
        // Atomically sets the flag from 0 to 1. If it is already 1, another call is still inside,
        // or an earlier call threw before Release and left the flag set, so every later write
        // throws here.
        if (Interlocked.CompareExchange(ref this.recursion, 1, 0) != 0)
        {
            throw new InvalidOperationException("FileWriter was corrupted on Enter; it is not thread safe");
        }
    }

    /// <summary>
    /// The exit.
    /// </summary>
    private void Release(bool moveOnRelease = true)
    {
        try
        {
            // The paths are compared case-insensitively, so only the .json temporary path differs
            // from the original; a failed copy or delete is only traced and leaves the temporary
            // file.
            if (this.path.ToLowerInvariant() != this.originalPath.ToLowerInvariant() && File.Exists(this.path) && moveOnRelease)
            {
                File.Copy(this.path, this.originalPath, true);
                File.Delete(this.path);
                Trace.WriteLine("----- SyncClient -> Release move " + this.path + " to " + this.originalPath);
            }
        }
        catch (System.Exception)
        {
            Trace.WriteLine("----- SyncClient -> Release can't move " + this.path + " to " + this.originalPath);
        }

        if (Interlocked.CompareExchange(ref this.recursion, 0, 1) != 1)
        {
            // On an unexpected flag value, the file being written is deleted before throwing; for
            // a path other than .json, that is the target itself.
            File.Delete(this.path);
            throw new InvalidOperationException("FileWriter was corrupted on Exit; it is not thread safe");
        }
    }

    /// <summary>
    /// The create missing directory.
    /// </summary>
    /// <param name="path">The path.</param>
    private static void CreateMissingDirectory(string path)
    {
        var missingDir = System.IO.Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(missingDir) && !Directory.Exists(missingDir))
        {
            Directory.CreateDirectory(missingDir);
        }
    }
}
