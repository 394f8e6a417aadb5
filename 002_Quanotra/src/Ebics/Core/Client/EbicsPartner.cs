/*
 * Holds a partner id with its host id, round-trips them through PartnerParams, and issues random
 * four-character order ids from the secure random source in Utils.
 */
using Quanotra.Ebics.Core.Helpers;
using Quanotra.Ebics.Core.Interfaces;
using System;

namespace Quanotra.Ebics.Core.Client
{
    public sealed class EbicsPartner : IEbicsPartner
    {
        public EbicsPartner(String partnerId, String hostId)
        {
            PartnerId = partnerId;
            HostId = hostId;
        }

        public EbicsPartner(PartnerParams parameter)
          : this(parameter.PartnerId, parameter.HostId)
        {
        }

        public PartnerParams Export()
        {
            return new PartnerParams(PartnerId, HostId);
        }

        /// <summary>
        /// Picks a random value in [466560, 1679615] and writes it as four base-36 digits, most
        /// significant first. 466560 is 36^3*10, which gives "A000". 1679616 is 36^4, whose top
        /// digit would be 36 and so past the 36-character alphabet.
        /// </summary>
        public string NextOrderId()
        {
            // Passing MAX_ORDER_ID - 1 keeps the draw within 466560..1679615, so every id has
            // exactly four digits; for example 500000 gives the digits A, P, S and W from the top
            // down, which makes "APSW".
            this.orderId = RandomWithRange(MIN_ORDER_ID, MAX_ORDER_ID - 1);
            var orderChars = new char[4];
            orderChars[3] = ALPHA_NUM_CHARS[orderId % 36];
            orderChars[2] = ALPHA_NUM_CHARS[orderId / 36 % 36];
            orderChars[1] = ALPHA_NUM_CHARS[orderId / 36 / 36 % 36];
            orderChars[0] = ALPHA_NUM_CHARS[orderId / 36 / 36 / 36];
            return new String(orderChars);
        }

        /// <summary>
        /// NextDouble lies in [0, 1), so truncating NextDouble * range adds 0..range-1 to min and
        /// makes max itself reachable; with min 466560 and max 1679615, range is 1213056.
        /// </summary>
        private static int RandomWithRange(int min, int max)
        {
            var range = max - min + 1;
            return (int)(Utils.SecureRandom.NextDouble() * range) + min;
        }

        public string PartnerId { get; }
        public string HostId { get; }

        private static String ALPHA_NUM_CHARS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private static int MIN_ORDER_ID = 466560;
        private static int MAX_ORDER_ID = 1679616;

        private int orderId = MIN_ORDER_ID;
    }
}
