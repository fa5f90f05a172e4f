/*
 * A named guide made of ordered sections, with optional extra space ids, a quick-guide flag and
 * optional async callbacks for begin, end and completion. Add and AddRange append sections and
 * point each section's Guide back at this guide.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core.Data.RemoteContent;

namespace MelveNex.Modules.Guides
{
    public class WelveNixGuide
    {
        public readonly string Name;
        /// <summary>
        /// Never null after construction, because a missing argument becomes an empty list.
        /// </summary>
        public readonly IEnumerable<string> ExtraAvailableSpaceIds;

        public readonly List<AvailableProjectItem> ExtraAvailableSpaces = new List<AvailableProjectItem>();
        private readonly List<GuideSection> _sections = new List<GuideSection>();
        internal readonly bool IsQuickGuide;

        /// <summary>
        /// Each callback is null when not supplied.
        /// </summary>
        internal readonly Func<Task> OnBegin;
        internal readonly Func<Task> OnEnd;
        internal readonly Func<Task> OnComplete;

        /// <summary>
        /// Builds a new array on every access, so callers cannot change the internal list through
        /// it.
        /// </summary>
        public IEnumerable<GuideSection> Sections => _sections.ToArray();

        public WelveNixGuide(string name, IEnumerable<string> extraAvailableSpaceIds = null, bool isQuickGuide = false, Func<Task> onBegin = null, Func<Task> onEnd = null, Func<Task> onComplete = null)
        {
            Name = name;
            ExtraAvailableSpaceIds = extraAvailableSpaceIds ?? new List<string>();
            IsQuickGuide = isQuickGuide;
            OnBegin = onBegin;
            OnEnd = onEnd;
            OnComplete = onComplete;
        }

        /// <summary>
        /// Appends in the given order, then sets each section's back-reference.
        /// </summary>
        public void AddRange(List<GuideSection> sections)
        {
            _sections.AddRange(sections);
            foreach (var section in sections)
            {
                section.Guide = this;
            }
        }

        public void Add(GuideSection section)
        {
            _sections.Add(section);
            section.Guide = this;
        }
    }
}
