/*
 * Bundles a downloaded transmission packet with the contract it came from, the service it belongs
 * to if known, and whether its file format is supported.
 */
using System;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Communication;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class DownloadedFile
    {
        public DownloadedFile(ITransmissionPacket packet, Guid contractId, ServiceType? service = null)
        {
            Packet = packet;
            ContractId = contractId;
            Service = service;
            // Computed once from the packet's file when the object is built, so every later check
            // reads the same value.
            FormatSupported = packet.File.IsSupported();
        }

        public ITransmissionPacket Packet { get; }
        public bool FormatSupported { get; }
        public Guid ContractId { get; }
        
        public ServiceType? Service { get; }
    }
}
