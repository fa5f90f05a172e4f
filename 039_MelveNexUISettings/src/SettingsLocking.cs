/*
 * Keeps a lock count per setting label, so several callers can each lock the same setting and it
 * stays locked until every lock has been removed. The static constructor fills the table from a
 * fresh AllSettings, so only labels in its SettingsList are valid. An unknown label logs an error
 * and is treated as unlocked or ignored. SettingsUIActions checks these locks before applying
 * edited values.
 */
using MelveNex.Core.Data.Settings;
using System.Collections.Generic;
using UnityEngine;

namespace MelveNex.UI.Settings
{
    public static class SettingsLocking
    {
        static SettingsLocking()
        {
            SettingsLocks = new Dictionary<string, int>();

            AllSettings allSettings = new();

            foreach (SettingBase s in allSettings.SettingsList)
            {
                // Dictionary.Add throws on a repeated key, so two settings sharing a Label would
                // make this constructor fail.
                SettingsLocks.Add(s.Label, 0);
            }
        }

        public static bool SettingIsLocked(string label)
        {
            if (!SettingsLocks.ContainsKey(label))
            {
                Debug.LogError("Invalid settings label.");
                return false;
            }

            return SettingsLocks[label] > 0;
        }

        public static void AddSettingLock(string label)
        {
            if (!SettingsLocks.ContainsKey(label))
            {
                Debug.LogError("Invalid settings label");
                return;
            }

            SettingsLocks[label]++;
        }

        public static void RemoveSettingLock(string label)
        {
            if (!SettingsLocks.ContainsKey(label))
            {
                Debug.LogError("Invalid settings label");
                return;
            }

            // Keeps the count from going below zero: an unmatched remove logs and leaves it at 0.
            if (SettingsLocks[label] == 0)
            {
                Debug.LogError($"There is no lock to remove from setting {label}.");
                return;
            }

            SettingsLocks[label]--;
        }

        private static readonly Dictionary<string, int> SettingsLocks;
    }
}
