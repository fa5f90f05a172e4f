#nullable enable
using System.Collections.Generic;
using System.Linq;

namespace MelveNex.Core.Data
{
    /// <summary>
    /// Hash functions can normally only be one-way. Here, we store the values each time we hash them, and the game
    /// should store the hash locally or in the database. During the session the hashes already generated can be
    /// reverse-queried. When the app closes the hashes are lost since they don't know each other at startup.
    /// </summary>
    public static class Hash
    {
        /// <summary>
        /// The pepper is appended before hashing, so these hashes differ from DataHasher's for the
        /// same string.
        /// </summary>
        private const string Pepper = "PEPPER_PLACEHOLDER";

        /// <summary>
        /// Held in memory only; collisions overwrite the earlier string.
        /// </summary>
        private static Dictionary<int, string> _savedHashes = new();

        public static int GenerateHash(string s)
        {
            var withPepper = s + Pepper;
            // Same 23/31 rolling hash, wrapping on int overflow.
            var hash = withPepper.Aggregate(23, (current, c) => current * 31 + c);
            _savedHashes[hash] = s;
            return hash;
        }

        /// <returns>null if hash hasn't been generated this session</returns>
        public static string? LookupHash(int hash)
        {
            return _savedHashes.TryGetValue(hash, out var value) ? value : null;
        }
    }
}
