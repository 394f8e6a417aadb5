/*
 * Moves named items between local files or byte arrays and a remote bucket service by chaining
 * stream stages, each resolved from the IResolver on every call. Uploads write the source bytes
 * through an optional file-meta header stage, then compression, then encryption, into the service
 * content. Downloads run the mirror order: decryption, then decompression, then the optional
 * header extraction. Single-item calls work on one BucketItemInfo, while the multi-item calls
 * batch items under a three-character prefix and return per-item results keyed by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Bucket.Agent.FileMeta;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelClient.Results;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Utility;
using Quanotra.Utility.Compression.Model;
using Quanotra.Utility.Crypto.Model;
using Quanotra.Utility.Ioc;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.Adapters;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Bucket.Agent
{
    public class BucketAgent
    {
        /// <summary>
        /// This is the only dependency kept; every method resolves its file system, codec and
        /// service instances from it at call time instead of holding them.
        /// </summary>
        private readonly IResolver resolver;

        public BucketAgent(IResolver resolver)
        {
            this.resolver = resolver;
        }

        /// <summary>
        /// Streams one item into the file at destinationPath and then applies the metadata carried
        /// in its header; throws RequestException when the service reports anything but Success.
        /// </summary>
        public async Task<DownloadResult> DownloadFile(string itemName, string destinationPath, CancellationToken ct)
        {
            var fileSystem = this.resolver.Resolve<IFileSystem>();
            var decompressor = this.resolver.Resolve<IDecompressor>();
            var decryptor = this.resolver.Resolve<IDecryptor>();
            var bucketService = this.resolver.Resolve<IBucketService>();
            var item = new BucketItemInfo()
            {
                ItemName = itemName, 
            };

            IOutputStream output = fileSystem.CreateWriter(destinationPath);
            FileMetaExtractor fileMeta = new FileMetaExtractor();

            // The innermost stage is the file writer: service bytes are decrypted, then
            // decompressed, then pass the file-meta extractor, which exposes the header text that
            // SetFileMeta reads later.
            var result = await bucketService.DownloadTo(item, decryptor.DecryptTo(decompressor.DecompressTo(fileMeta.ForwardTo(output))), ct)
                .GetResult(ct)
                .ConfigureAwait(false);

            // Only this path throws on a non-Success result; the file-meta step below needs a header
            // that a failed download never delivered.
            if (result.ResultCode != ModelCommon.Results.ResultCode.Success)
            {
                throw new RequestException(result.Reason ?? "", $"{result.ResultCode}", true);
            }

            // This must follow the awaited download, since it deserializes header text gathered
            // while the stream ran.
            fileMeta.SetFileMeta(resolver, destinationPath);
            Trace.WriteLine($"DownloadFile, got {result.ItemName} #{result.SequenceId}, path={destinationPath}");
            return result;
        }

        /// <summary>
        /// Sends an in-memory byte array as one item; sequenceId travels in the item info and the
        /// service result is returned without checking its code.
        /// </summary>
        public async Task<UploadResult> UploadData(string itemName, byte[] itemData, long sequenceId, CancellationToken ct)
        {
            var compressor = resolver.Resolve<ICompressor>();
            var encryptor = resolver.Resolve<IEncryptor>();
            var bucketService = resolver.Resolve<IBucketService>();

            var input = new MemoryReader(itemData);
            var uploader = bucketService.UploadTo(
                new BucketItemInfo()
                {
                    ItemName = itemName, SequenceId = sequenceId
                }, ct);
            // Compression wraps encryption, so bytes are compressed first and encrypted second,
            // the reverse of the download order; the copy finishes before the upload result is
            // awaited.
            await input.CopyTo(compressor.CompressTo(encryptor.EncryptTo(uploader)), ct);
            var result = await uploader.GetResult(ct).ConfigureAwait(false);
            Trace.WriteLine($"UploadData, put {itemName} #{sequenceId}");
            return result;
        }

        /// <summary>
        /// Downloads one item into memory; unlike DownloadFile it does not throw on failure but
        /// hands the ResultCode back inside DownloadResultData for the caller to check.
        /// </summary>
        public async Task<DownloadResultData> DownloadData(string itemName, CancellationToken ct)
        {
            var decompressor = this.resolver.Resolve<IDecompressor>();
            var decryptor = this.resolver.Resolve<IDecryptor>();
            var bucketService = this.resolver.Resolve<IBucketService>();
            var item = new BucketItemInfo()
            {
                ItemName = itemName,
            };

            var memoryWriter = new MemoryWriter();

            var result = await
                bucketService
                    .DownloadTo(item, decryptor.DecryptTo(decompressor.DecompressTo(memoryWriter)), ct)
                    .GetResult(ct)
                    .ConfigureAwait(false);

            // This is read only after the awaited download, when the whole decoded payload is in
            // the writer.
            byte[] itemData = memoryWriter.ReadToEnd();
            Trace.WriteLine($"DownloadData, got {result.ItemName} #{result.SequenceId}");
            return new DownloadResultData(result.ItemName, itemData, result.SequenceId, result.ResultCode);
        }

        /* Files API */
        public async Task<BucketDescription> UploadMultipleFiles(
            Dictionary<string, string> items, string prefix, CancellationToken ct)
        {
            // Length is checked after trimming, so "Abc" passes and is sent lowercased as "abc",
            // while "ab" throws; a null prefix also fails here, on the Trim call.
            if (prefix.Trim().Length != 3) throw new Exception("Prefix has to be 3 char long and no espace are permitted");
            var fileSystem = resolver.Resolve<IFileSystem>();
            var compressor = resolver.Resolve<ICompressor>();
            var encryptor = resolver.Resolve<IEncryptor>();
            var bucketservice = resolver.Resolve<IBucketService>();
            
            // Each item's key maps to a filled content stream; all of them are sent together by
            // the single UploadItems call after the loop.
            var contents = new Dictionary<string, IOutputStream>();

            foreach (var item in items)
            {
                IFileReader input = fileSystem.CreateReader(item.Value);
                // Reads the source file's metadata at construction; injecting it ahead of
                // compression means the header is compressed and encrypted along with the file
                // body.
                var fileMeta = new FileMetaInjector(resolver, item.Value);

                var pushContent = bucketservice.ContentCreator(ct);
                await input.CopyTo(fileMeta.ForwardTo(compressor.CompressTo(encryptor.EncryptTo(pushContent))), ct);

                contents[item.Key] = pushContent;

                Trace.WriteLine("UploadFiles, put " + item.Key);
            }

            var uploadResult = await bucketservice.UploadItems(
                     prefix.ToLowerInvariant(), contents, ct)
                    .GetResult(ct).ConfigureAwait(false);
                
            return uploadResult;
        }

        /// <summary>
        /// Fetches the items matching the prefix, or every prefix with the default "*", and decodes
        /// each into a temp file; before, after and without are passed to the service unchanged.
        /// </summary>
        public async Task<DownloadItemsResultFiles> DownloadMultipleFiles(
            CancellationToken ct, string prefix = "*", long before = 0, long after = 0, long without = 0)
        {
            if (!prefix.Equals("*") && prefix.Trim().Length != 3) throw new Exception("Prefix is 3 char length");                            
            var fileSystem = resolver.Resolve<IFileSystem>();
            var decompressor = resolver.Resolve<IDecompressor>();
            var decryptor = resolver.Resolve<IDecryptor>();

            var result = await
                resolver
                    .Resolve<IBucketService>()
                    .DownloadItems(prefix.ToLowerInvariant(), before, after, without, ct)
                    .GetResult(ct).ConfigureAwait(false);

            var filesData = new Dictionary<ItemNameDecomposed, string>();

            foreach (var stream in result.Items)
            {
                // Items named "settings" get no file and are left out of the result.
                if (stream.Key.itemName == "settings")
                {
                    continue;
                }

                // Every kept item gets its own new temporary file, and the returned dictionary
                // maps item names to these paths; nothing here deletes them.
                string destinationPath = Path.GetTempFileName();
                IFileWriter output = fileSystem.CreateWriter(destinationPath);
                var fileMeta = new FileMetaExtractor();
                // Disposes each downloaded stream once it has been forwarded through the decode
                // chain, even if forwarding throws.
                using (var streamR = stream.Value)
                {
                    var data = decryptor.DecryptTo(decompressor.DecompressTo(fileMeta.ForwardTo(output)));
                    await Adapter.Forward(streamR, data, ct);
                }

                // This is applied after the using block, when the full stream, and so its header,
                // has passed the extractor.
                fileMeta.SetFileMeta(resolver, destinationPath);
                filesData[stream.Key] = destinationPath;
            }

            // Carries the bucket-wide sequence id that the service returned with the batch.
            return new DownloadItemsResultFiles(filesData, result.BucketSequenceId);
        }

        /* Datas API */

        public async Task<BucketDescription> UploadMultipleData(
            Dictionary<string, byte[]> items, string prefix, CancellationToken ct)
        {
            // Same prefix rule as UploadMultipleFiles; byte arrays are sent without a file-meta
            // header, only compressed and then encrypted.
            if (prefix.Trim().Length != 3) throw new Exception("Prefix has to be 3 char long and no espace are permitted");

            var compressor = resolver.Resolve<ICompressor>();
            var encryptor = resolver.Resolve<IEncryptor>();
            var bucketservice = resolver.Resolve<IBucketService>();
            
            var contents = new Dictionary<string, IOutputStream>();

            foreach (var item in items)
            {
                var input = new MemoryReader(item.Value);
                var pushContent = bucketservice.ContentCreator(ct);
                await input.CopyTo(compressor.CompressTo(encryptor.EncryptTo(pushContent)), ct);

                contents[item.Key] = pushContent;

                Trace.WriteLine("UploadFiles, put " + item.Key);
            }

            var uploadResult = await bucketservice.UploadItems(
                     prefix.ToLowerInvariant(), contents, ct)
                    .GetResult(ct).ConfigureAwait(false);
                
            return uploadResult;
        }

        /// <summary>
        /// Memory counterpart of DownloadMultipleFiles; unlike it, items named "settings" are not
        /// skipped, so every returned item appears in the result.
        /// </summary>
        public async Task<DownloadItemsResultData> DownloadMultipleData(
            CancellationToken ct, string prefix = "*", long before = 0, long after = 0, long without = 0)
        {
            if (!prefix.Equals("*") && prefix.Trim().Length != 3) throw new Exception("Prefix is 3 char length");            
            var decompressor = resolver.Resolve<IDecompressor>();
            var decryptor = resolver.Resolve<IDecryptor>();

            var result = await
                resolver
                    .Resolve<IBucketService>()
                    .DownloadItems(prefix.ToLowerInvariant(), before, after, without, ct)
                    .GetResult(ct).ConfigureAwait(false);

            var filesData = new Dictionary<ItemNameDecomposed, byte[]>();

            foreach (var stream in result.Items)
            {
                var output = new MemoryWriter();
                using (var streamR = stream.Value)
                {
                    var data = decryptor.DecryptTo(decompressor.DecompressTo(output));
                    await Adapter.Forward(streamR, data, ct);
                }

                // This is read after the using block has disposed the source, so the writer holds
                // the item's fully decoded bytes.
                var itemData = output.ReadToEnd();
                filesData[stream.Key] = itemData;
                Trace.WriteLine($"DownloadFiles, got {stream.Key} #{result.BucketSequenceId}");
            }

            return new DownloadItemsResultData(filesData, result.BucketSequenceId);
        }
    }
}
