/*
 * Records where a pack's rules came from. Of copies market, data version, key id and validity
 * window from a pack header, adds the caller's origin and leaves IsOpenSet false. String
 * properties start at StringTable.iX() rather than null.
 */
using System;
using Caltania.Rules.Engine.Packs;
using Resources;

namespace Caltania.Bim.Rules
{
    /// <summary>Where the held rules came from.</summary>
    public sealed class PackInfo
    {
        public string Market { get; set; } = StringTable.iX();

        public string DataVersion { get; set; } = StringTable.iX();

        public string KeyId { get; set; } = StringTable.iX();

        /// <summary>
        /// Both dates stay at default(DateTimeOffset) unless Of or a caller sets them.
        /// </summary>
        public DateTimeOffset IssuedAt { get; set; }

        public DateTimeOffset ExpiresAt { get; set; }

        public string Origin { get; set; } = StringTable.iX();

        public bool IsOpenSet { get; set; }

        public static PackInfo Of(PackHeader header, string origin)
        {
            return new PackInfo
            {
                Market = header.Market,
                DataVersion = header.DataVersion,
                KeyId = header.KeyId,
                IssuedAt = header.IssuedAt,
                ExpiresAt = header.ExpiresAt,
                Origin = origin
            };
        }
    }
}
