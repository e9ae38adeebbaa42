// Stand-in for the maker's event hub library, which can't be had. The event hub is a server, so
// this only writes each interaction to the trace output.
using System.Diagnostics;
using System.Threading.Tasks;
using Zalrevel.Events.Models;

namespace Lleap.EventHub.Handler.Services.LleapEventHubHandler
{
    public class LleapEventHubHandlerService
    {
        private static readonly LleapEventHubHandlerService instance = new LleapEventHubHandlerService();

        public static LleapEventHubHandlerService Instance()
        {
            return instance;
        }

        public Task SendUserInteractionEventAsync(UserInteraction interaction)
        {
            Trace.WriteLine(string.Format("User interaction: page {0}, element {1}, type {2}, value {3}",
                interaction.PageContext, interaction.PageElementName,
                interaction.TransitionData.InteractionType, interaction.TransitionData.Value));
            return Task.CompletedTask;
        }
    }
}
