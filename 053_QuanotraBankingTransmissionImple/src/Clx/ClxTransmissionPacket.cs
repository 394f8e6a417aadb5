/*
 * Carries one file with its IBAN and optional camt and pain.002 details as an immutable packet.
 * Progress changes go through WithProgression, which copies every other value into a new instance
 * instead of changing this one.
 */
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Clx;
using Quanotra.Banking.Transmission.Communication;
using System;

namespace Quanotra.Banking.Transmission.Implementation.Clx;

internal class ClxTransmissionPacket(
    IFile file,
    string iban,
    ServiceType? camtServiceType,
    DateTime? camtLastSynchronizationDate,
    IClxReportId? pain002ReportId,
    double progression)
    : ITransmissionPacket
{
    /// <summary>
    /// Returns a new packet and leaves this one unchanged; File and Pain002ReportId keep the same
    /// references.
    /// </summary>
    public ClxTransmissionPacket WithProgression(double progression)
        => new ClxTransmissionPacket(File, Iban, CamtServiceType, CamtLastSynchronizationDate, Pain002ReportId, progression);

    public IFile File { get; } = file;

    public string Iban { get; } = iban;
    public ServiceType? CamtServiceType { get; } = camtServiceType;
    public DateTime? CamtLastSynchronizationDate { get; } = camtLastSynchronizationDate;
    public IClxReportId? Pain002ReportId { get; } = pain002ReportId;
    /// <summary>
    /// Stored exactly as given; no range is checked here.
    /// </summary>
    public double Progression { get; } = progression;
}
