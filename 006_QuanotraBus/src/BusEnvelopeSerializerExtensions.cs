/*
 * Unpacks a TimedBusEnvelope into its time and inner envelope, then passes both to the
 * serializer's TryToData overload.
 */
using System.Diagnostics.CodeAnalysis;

namespace Quanotra.Bus;

public static class BusEnvelopeSerializerExtensions
{
	public static bool TryToData
	(
		this IBusEnvelopeSerializer serializer,
		BusTopic					busTopic,
		TimedBusEnvelope			envelope,
		[NotNullWhen (true)]
		out BusEnvelopeData			data
	)
	{
		if (serializer is null)
		{
			throw new System.ArgumentNullException (nameof (serializer));
		}

		return serializer.TryToData (busTopic, envelope.Time, envelope.Envelope, out data);
	}
}
