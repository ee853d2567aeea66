/*
 * Turns a ProjectInfo unique id into a prefixed, fixed-length model id by hashing it, or returns a
 * failure result when the input is blank.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Caltania.Foundation;

namespace Caltania.Bim.Inventory
{
    public readonly record struct ModelId
    {
        /// <summary>
        /// Internal, so outside code gets a ModelId only through ModelIdentity; a default instance
        /// has a null Value, which ToString shows as empty.
        /// </summary>
        internal ModelId(string value) => Value = value;
        public string Value { get; }

        public override string ToString() => Value ?? string.Empty;
    }

    public static class ModelIdentity
    {
        public const string Prefix = "m-";
        public const string NoProjectInfo = "model-id/no-project-info";

        /// <param name="projectInfoUniqueId"> ProjectInfo.UniqueId.</param>
        public static Result<ModelId> FromProjectInfoUniqueId(
            string? projectInfoUniqueId)
        {
            // Null, empty or whitespace-only input fails with NoProjectInfo before any hashing.
            if (string.IsNullOrWhiteSpace(projectInfoUniqueId))
                return Result.Fail<ModelId>(NoProjectInfo);

            using var sha = SHA256.Create();
            var hash = sha.ComputeHash(
                Encoding.UTF8.GetBytes(projectInfoUniqueId.Trim()));

            // 16 bytes = 32 hex chars.
            var sb = new StringBuilder(Prefix, Prefix.Length + 32);
            // Only the first 16 of the 32 SHA-256 bytes are kept, as lowercase hex, so each id is
            // "m-" plus 32 characters, and trimming makes " abc " hash like "abc".
            for (var i = 0; i < 16; i++)
                sb.Append(hash[i].ToString("x2", CultureInfo.InvariantCulture));

            return Result.Ok(new ModelId(sb.ToString()));
        }
    }
}
