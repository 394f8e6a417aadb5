/*
 * Plain record of one stored certificate: its identifier, raw bytes and checksum.
 */
using System;

namespace Quanotra.Banking.Engine.Implementation.Ebics
{
    internal class Certificate
    {
        public Guid Identification { get; set; }

        public byte[] Data { get; set; }

        public string Checksum { get; set; }
    }
}
