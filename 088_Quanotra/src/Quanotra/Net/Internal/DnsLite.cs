/*
 * Looks up the mail-exchange records for a host by sending a hand-built DNS query over UDP and
 * decoding the binary reply. The public GetMXRecords tries each configured server in list order.
 * Per server, it opens a connected UdpClient, sends one query with a fresh id, resends it on a
 * doubling timeout, and parses the first reply into MX records sorted by MXRecord.Comparison. The
 * id counter and the server list are instance state shared by every lookup on the same object.
 */
namespace Quanotra.Net.Internal;

using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Immutable;

public sealed class DnsLite
{
    /// <summary>
    /// Seeded from the low 16 bits of the clock ticks. Query writes only bits 0–15, so the id keeps
    /// counting past 0xffff and still yields valid header ids.
    /// </summary>
    private int id;
    private ImmutableList<string> dnsServers;

    private const int DnsUdpPort = 53;
    private const int MaxRecursionDepth = 10;

    public DnsLite()
    {
        // Example: ticks ending in 0x1234 give id 0x1234, and the first query then uses 0x1235.
        this.id = (int)(DateTime.Now.Ticks & 0xffff);
        this.dnsServers = ImmutableList<string>.Empty;
    }

    public void SetDnsServers(params string[] dnsServers)
    {
        // Replaces the whole list with an immutable copy, so later edits to the caller's array
        // have no effect.
        this.dnsServers = ImmutableList.ToImmutableList(dnsServers);
    }

    /// <summary>
    /// Gets the MXRecords for the specified host.
    /// </summary>
    /// <param name="host">Host name without protocol or path.</param>
    /// <returns>MX Records</returns>
    /// <exception cref="IOException">If a network error happened prior to retrieving the infos.</exception>
    public async Task<IReadOnlyList<MXRecord>> GetMXRecords(string host)
    {
        // An empty list makes no network call and falls through to the empty result.
        foreach (var serverAddress in this.dnsServers)
        {
            try
            {
                // The first server that finishes without one of the caught exceptions decides the
                // result, even when it returns no records; later servers are not tried.
                return await this.GetMXRecords(host, serverAddress).ConfigureAwait(false);
            }
            catch (IOException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (SocketException)
            {
            }
        }

        // Reached when there are no servers or every server threw IOException, ArgumentException
        // or SocketException. Other exception types propagate to the caller.
        return Array.Empty<MXRecord>();
    }

    private async Task<IReadOnlyList<MXRecord>> GetMXRecords(string host, string serverAddress)
    {
        // An entry may name its port ("127.0.0.1:5353"); port 53 otherwise.
        var colon = serverAddress.LastIndexOf(':');
        using var dnsClient = colon > 0 && serverAddress.IndexOf(':') == colon
            ? new UdpClient(serverAddress[..colon], int.Parse(serverAddress[(colon + 1)..]))
            : new UdpClient(serverAddress, DnsUdpPort);
        var hosts = new HashSet<string>();
        // The total wait budget is 2000 ms, starting from zero elapsed.
        return await this.TryGetMXRecords(host, 0, 2000, hosts, dnsClient).ConfigureAwait(false);
    }

    private async Task<IReadOnlyList<MXRecord>> TryGetMXRecords(
        string host,
        int totalTime,
        int maxTime,
        HashSet<string> hosts,
        UdpClient dnsClient
    )
    {
        // Waits double after each miss: 80, 160, 320, 640 and 1280 ms. Elapsed time runs 80, 240,
        // 560, 1200 and 2480, so the loop ends after five waits.
        int timeout = 80;
        // A host already queried during this lookup yields an empty result instead of a second
        // query.
        if (!hosts.Add(host))
        {
            return Array.Empty<MXRecord>();
        }

        var query = BuildQuery(this.GetNewId(), host);
        await dnsClient.SendAsync(query.Data, query.Length).ConfigureAwait(false);
        Task<UdpReceiveResult> resultTask = dnsClient.ReceiveAsync();
        while (totalTime < maxTime)
        {
            Task delayTask = Task.Delay(timeout);
            await Task.WhenAny(resultTask, delayTask).ConfigureAwait(false);
            // WhenAny does not say which task won, so completion of the receive is checked
            // directly.
            if (resultTask.IsCompleted)
            {
                // Awaiting the finished task rethrows a receive failure, for example a
                // SocketException when nothing listens on the port; the server loop catches it.
                var result = await resultTask.ConfigureAwait(false);
                var queryResult = ParseResponse(result.Buffer);
                if (queryResult.MXRecords.Count > 0)
                {
                    return queryResult.MXRecords;
                }

                // A reply without MX answers ends the wait at once; the query is not retried.
                break;
            }
            else
            {
                // Resends only once a quarter of the budget has passed. In the trace above, that
                // happens when the elapsed time is 560 and 1200 ms.
                if (totalTime >= maxTime / 4)
                {
                    await dnsClient.SendAsync(query.Data, query.Length).ConfigureAwait(false);
                    // From here on only the receive started after the resend is awaited.
                    resultTask = dnsClient.ReceiveAsync();
                }
                totalTime += timeout;
                timeout *= 2;
            }
        }

        return Array.Empty<MXRecord>();
    }

    private int GetNewId()
    {
        // Interlocked gives distinct ids to concurrent lookups on one instance.
        return Interlocked.Increment(ref this.id);
    }

    /// <summary>
    /// Holds a DNS message in a 512-byte buffer. The position is both the next write offset and the
    /// length that gets sent.
    /// </summary>
    private sealed class Query
    {
        private readonly byte[] data;
        private int position;

        public Query(int id)
        {
            this.data = new byte[512];

            // build the header
            this.data[0] = (byte)(id >> 8);
            this.data[1] = (byte)(id & 0xff);
            this.data[2] = 1; // program to recurse
            this.data[3] = 0; // options = none
            this.data[4] = 0; // 1 query
            this.data[5] = 1; // 1 query
            // The answer, authority and additional counts in bytes 6–11 stay zero from array
            // initialisation. The question starts at offset 12.
            this.position = 12;
        }

        public byte[] Data
        {
            get { return this.data; }
        }

        public int Length
        {
            get { return this.position; }
        }

        // Lengths must be less than 64
        public void AppendLabel(string label)
        {
            var raw = Encoding.ASCII.GetBytes(label);
            // "mail" is written as the byte 4 followed by the four ASCII bytes. A trailing or
            // doubled dot makes an empty label and throws; every server then fails the same way.
            if (raw.Length == 0 || raw.Length >= 64)
            {
                throw new ArgumentException("Invalid label length");
            }
            this.Append((byte)raw.Length);
            this.Append(raw);
        }

        public void AppendName(string name)
        {
            foreach (var part in name.Split('.'))
            {
                this.AppendLabel(part);
            }
            // The zero byte ends the name.
            this.Append(0);
        }

        // append a single byte
        public void Append(byte b)
        {
            this.data[this.position++] = b;
        }

        public void Append(byte[] raw)
        {
            foreach (var b in raw)
            {
                this.Append(b);
            }
        }
    }

    private static Query BuildQuery(int id, string name)
    {
        const byte MXType = 0x0f;

        var q = new Query(id);

        // host name as length-prefixed labels
        q.AppendName(name);

        // query type: mail exchange
        q.Append(0);
        q.Append(MXType);

        // query class: Internet
        q.Append(0);
        q.Append(1);

        return q;
    }

    private sealed record QueryResult(List<MXRecord> MXRecords, List<string> Aliases);

    private static QueryResult ParseResponse(byte[] data)
    {
        if (data is null) throw new ArgumentNullException(nameof(data));

        const byte MXType = 0x0f;
        const byte CName = 0x05;

        var mxRecords = new List<MXRecord>();
        var aliases = new List<string>();

        if (data.Length < 12)
        {
            throw new IOException("DNS: invalid result, buffer overrun");
        }

        // The counts are read as signed 16-bit values, so anything from 0x8000 up turns negative
        // and is rejected. For example, bytes 0x80 0x01 give -32767.
        int queryCount = (short)((data[4] & 0xff) << 8 | (data[5] & 0xff));
        int answerCount = (short)((data[6] & 0xff) << 8 | (data[7] & 0xff));

        if (queryCount < 0)
        {
            throw new IOException("DNS: invalid question count");
        }
        if (answerCount < 0)
        {
            throw new IOException("DNS: invalid answer count");
        }

        int position = 12;

        string? name;

        // skip over queries - we don't need them
        for (int i = 0; i < queryCount; i++)
        {
            // The skip is not bounds-checked here; the next ParseName call checks the position it
            // starts from.
            position = ParseName(data, position, out _); // qname
            position += 4; // qtype + qclass
        }

        // read all answers, retrieving the resolved MX records
        for (int i = 0; i < answerCount; i++)
        {
            position = ParseName(data, position, out _); // name

            // The fixed fields after the name are type (2 bytes), class (2), TTL (4) and data
            // length (2), ten bytes in all.
            if (position + 10 > data.Length)
            {
                throw new IOException("DNS: invalid result, buffer overrun");
            }

            int type = (short)(data[position++] << 8 | (data[position++] & 0xff)); // type
            _ = data[position++]; // class -- high byte
            _ = data[position++]; // class -- low byte
            _ = data[position++]; // ttl -- hi hi bytes
            _ = data[position++]; // ttl --
            _ = data[position++]; // ttl --
            _ = data[position++]; // ttl -- lo lo bytes
            // The signed read rejects lengths above 32767 through the dlen < 0 test.
            int dlen = (short)(data[position++] << 8 | (data[position++] & 0xff));
            if (dlen < 0 || position + dlen > data.Length)
            {
                throw new IOException("DNS: invalid result, buffer overrun");
            }
            if (type == CName)
            {
                //name
                _ = ParseName(data, position, out string? alias);
                // A CNAME's data is a single name, possibly compressed, parsed from the start of
                // the record data.
                aliases.Add(alias!);
            }
            else if (type == MXType)
            {
                if (position + 2 > data.Length)
                {
                    throw new IOException("DNS: invalid result, buffer overrun");
                }
                // The preference is the first two data bytes; 0x00 0x0a gives 10. The exchange
                // name follows at offset +2.
                int preference = (short)(data[position] << 8 | (data[position + 1] & 0xff));
                _ = ParseName(data, position + 2, out name);

                if (name is not null)
                {
                    mxRecords.Add(new MXRecord(preference, name));
                }
            }

            // The record is skipped by its declared length, not by how far name parsing read, so
            // compression inside the data cannot misalign the next record.
            position += dlen;
        }

        mxRecords.Sort(MXRecord.Comparison);

        return new QueryResult(mxRecords, aliases);
    }

    private static int ParseName(byte[] data, int position, out string name)
    {
        var buffer = new StringBuilder();
        position = ParseName(data, position, buffer);
        name = buffer.ToString();
        return position;
    }

    /// <summary>
    /// Appends dot-separated labels to buffer and returns the offset just past the name as it
    /// appears in place. That is after the zero byte, or after a two-byte pointer. Labels reached
    /// through a pointer do not advance the returned position.
    /// </summary>
    private static int ParseName(byte[] data, int position, StringBuilder buffer, int recursionDepth = 0)
    {
        for (; ; )
        {
            if (position < 0 || position >= data.Length)
            {
                throw new IOException("DNS: invalid result, buffer overrun");
            }

            int length = (data[position++] & 0xff);

            if (length == 0)
            {
                break; // end
            }

            // check for pointer
            if ((length & 0xc0) == 0xc0)
            {
                if (position >= data.Length)
                {
                    throw new IOException("DNS: invalid result, buffer overrun");
                }
                // The low six bits of the first byte and the next byte form an offset from the
                // start of the message. For example, 0xC0 0x0C points to offset 12, where the
                // first question name begins.
                int pointer = ((length & ~0xc0) << 8) | data[position++];

                // guard against recursion
                if (recursionDepth >= MaxRecursionDepth)
                {
                    throw new IOException("DNS: excessive recursion in name definition");
                }

                ParseName(data, pointer, buffer, recursionDepth + 1);
                break;
            }

            // each label is separated by a '.'
            if (buffer.Length > 0)
            {
                buffer.Append('.');
            }

            // the label consists of length bytes in ASCII encoding
            if (position + length > data.Length)
            {
                throw new IOException("DNS: invalid result, buffer overrun");
            }

            // Each label is decoded as ASCII and added after a separating dot, if text is already
            // present.
            buffer.Append(Encoding.ASCII.GetString(data, position, length));
            position += length;

            if (position > data.Length)
            {
                throw new IOException("DNS: invalid result, buffer overrun");
            }
        }

        return position;
    }
}
