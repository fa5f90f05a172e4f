/*
 * Derives license, role and item strings from WelveNixMods member names, treating members that
 * share one value as aliases and choosing among them by substrings in their names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelveNex.Core.Data
{
    public static class WelveNixModsEnumExtensions
    {
        /// <summary>
        /// Enum members are literal fields, so this returns every member name whose value equals
        /// the given one, which gives several aliases for a shared value.
        /// </summary>
        private static IEnumerable<string> GetAliases(Enum value) => value.GetType().GetFields()
            .Where(field => field.IsLiteral)
            .Where(field => Equals(value, field.GetValue(null)))
            .Select(field => field.Name);
        
        private const string LicensePattern = "License";
        private const string RolePattern = "RoleRemoves";

        /// <summary>
        /// Returns the first alias that contains the pattern, with every occurrence of it removed:
        /// an alias FooLicense gives Foo. With no match it falls back to ToString.
        /// </summary>
        private static string MatchExtract(WelveNixMods mod, string pattern)
        {
            foreach (string alias in GetAliases(mod))
            {
                if (alias.Contains(pattern))
                    return alias.Replace(pattern, "");
            }
            return mod.ToString();
        }
        
        /// <summary>
        /// Picks the first alias that contains neither pattern.
        /// </summary>
        public static string ToLicenseItemString(this WelveNixMods mod)
        {
            List<string> patterns = new()
            {
                LicensePattern,
                RolePattern
            };
            foreach (string alias in GetAliases(mod))
            {
                if (patterns.Any(pattern => alias.Contains(pattern)))
                    continue;
                return alias;
            }
            return mod.ToString();
        }

        public static string ToLicenseString(this WelveNixMods mod) => MatchExtract(mod, LicensePattern);
        
        public static string ToRoleString(this WelveNixMods mod) => MatchExtract(mod, RolePattern);
    }
}
