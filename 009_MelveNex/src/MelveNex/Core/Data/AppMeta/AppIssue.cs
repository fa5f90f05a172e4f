/*
 * Holds a message with an IssueSeverity and turns the severity into an icon texture, loaded by
 * asset path through MelveNexLoader.Addressable.
 */
using System;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Core.Data.AppMeta
{
    public class AppIssue
    {
        public readonly string Message;
        public readonly IssueSeverity Severity;

        /// <summary>
        /// Loaded again on every read, not cached. Message and Critical share the values of Info
        /// and Error, so they get those icons. Any other number, such as a cast 3, throws.
        /// </summary>
        public Texture2D Icon => Severity switch
        {
            IssueSeverity.Info => MelveNexLoader.Addressable<Texture2D>("icons-white/info.png"),
            IssueSeverity.Warning => MelveNexLoader.Addressable<Texture2D>("icons-white/alert-triangle.png"),
            IssueSeverity.Error => MelveNexLoader.Addressable<Texture2D>("icons-white/alert-circle.png"),
            _ => throw new ArgumentOutOfRangeException()
        };


        public AppIssue(string message, IssueSeverity severity)
        {
            Message = message;
            Severity = severity;
        }
    }

    public enum IssueSeverity
    {
        Info,
        Warning,
        Error,
        Message = Info,
        Critical = Error,
    }
}
