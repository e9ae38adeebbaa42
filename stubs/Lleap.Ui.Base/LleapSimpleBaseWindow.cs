// Stand-in for the maker's base window library, which can't be had: only the members that
// SimPad Audio Editor uses.
using System.Windows;
using Lleap.EventHub.Handler.Services.LleapEventHubHandler;
using Zalrevel.Events.Models;
using Zalrevel.Events.Models.Common;
using Zalrevel.Events.Models.Enums;

namespace Lleap.Ui.Base.Bases.Windows
{
    public class LleapSimpleBaseWindow : Window
    {
        /// <summary>
        /// Reports a click as a Tap on the clicked element (the sender: the handlers pass their
        /// button, the XAML its ComboBox), in the form the window uses for its tabs.
        /// </summary>
        public void LocalClickEventHandler(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            _ = LleapEventHubHandlerService.Instance().SendUserInteractionEventAsync(new UserInteraction
            {
                PageContext = GetType().FullName,
                PageElementName = element.GetType().Name,
                TransitionData = new UserInteractionTransitionData
                {
                    InteractionType = InteractionType.Tap,
                    Value = "Name:" + element.Name
                }
            });
        }
    }
}
