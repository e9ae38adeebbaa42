// Stand-in for the maker's event models library, which can't be had: only the members that
// SimPad Audio Editor uses.
namespace Zalrevel.Events.Models
{
    using Zalrevel.Events.Models.Common;

    public class UserInteraction
    {
        public string PageContext { get; set; }
        public string PageElementName { get; set; }
        public UserInteractionTransitionData TransitionData { get; set; }
    }
}

namespace Zalrevel.Events.Models.Common
{
    using Zalrevel.Events.Models.Enums;

    public class UserInteractionTransitionData
    {
        public InteractionType InteractionType { get; set; }
        public string Value { get; set; }
    }
}

namespace Zalrevel.Events.Models.Enums
{
    public enum InteractionType
    {
        Tap
    }
}
