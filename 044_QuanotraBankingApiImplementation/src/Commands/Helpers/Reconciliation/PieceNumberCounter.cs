/*
 * Hands out sequential piece numbers of the form B-n, starting from a counter read from settings
 * when the object is constructed and written back by Save. GetNext returns the current value and
 * then advances it. SetCustom moves the counter past any B-n or b-n number it is given. Save
 * writes only when the counter differs from the loaded value, so callers issue numbers and then
 * call Save.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine;

#nullable disable

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation
{
    internal class PieceNumberCounter
    {
        /// <summary>
        /// Accepts an upper- or lower-case B, a hyphen and one or more digits, with nothing before
        /// or after; group 1 captures the digits.
        /// </summary>
        private static readonly Regex PieceNumberPattern = new Regex(@"^[Bb]-([0-9]+)$");
        private static readonly string SettingsKey = "Reconciliation.PieceNumberCounter";

        public PieceNumberCounter(IUserConfig config, ISettings settings)
        {
            this.Config = config;

            this.Settings = settings;

            // The loaded value is kept apart from the working counter so that Save can tell
            // whether anything changed.
            this.StoredValue = this.RetrieveStoredValue();

            this.Counter = this.StoredValue;
        }

        private long Counter
        {
            get;
            set;
        }

        private long StoredValue
        {
            get;
        }

        private IUserConfig Config
        {
            get;
        }

        private ISettings Settings
        {
            get;
        }

        public string GetNext()
        {
            // With Counter at 5 this returns B-5 and leaves Counter at 6.
            string pieceNumber = $"B-{this.Counter.ToString(CultureInfo.InvariantCulture)}";

            this.Counter++;

            return pieceNumber;
        }

        public void SetCustom(string pieceNumber)
        {
            if (string.IsNullOrWhiteSpace(pieceNumber))
            {
                return;
            }

            var match = PieceNumberPattern.Match(pieceNumber);

            // Text that does not match, such as C-5 or B-12a, is ignored and leaves the counter as
            // it was.
            if (!match.Success || match.Groups.Count != 2)
            {
                return;
            }

            // A digit run too long for a long makes this parse throw OverflowException.
            long customCounter = long.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);

            // The counter only moves forward: at 5, B-12 sets it to 13, while B-3 leaves it at 5.
            this.Counter = Math.Max(this.Counter, customCounter + 1);
        }

        public void Save()
        {
            if (this.Counter == this.StoredValue)
            {
                return;
            }

            this.Settings.Set(this.Config, SettingsKey, this.Counter.ToString(CultureInfo.InvariantCulture));
        }

        private long RetrieveStoredValue()
        {
            var storedValueText = this.Settings.Get(SettingsKey);

            // A missing or blank setting starts the counter at 0, so the first number issued is
            // B-0.
            if (string.IsNullOrWhiteSpace(storedValueText))
            {
                return 0;
            }

            try
            {
                return long.Parse(storedValueText, CultureInfo.InvariantCulture);
            }
            catch (Exception exception)
            {
                // Any failure to parse a non-blank stored value is reported as corrupted data,
                // with the parse error kept as the inner exception.
                throw new StorageException("Cannot retrieve piece number counter from settings", StorageException.Errors.DataCorrupted, exception);
            }
        }
    }
}
