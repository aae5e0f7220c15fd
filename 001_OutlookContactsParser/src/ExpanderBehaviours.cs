/*
 * Defines an attached ExpandedCommand property for XAML. It is registered through
 * EventBehaviourFactory against Expander.ExpandedEvent, and the static get/set pair lets markup
 * bind a command to any Expander.
 */
using System.Windows.Controls;
using System.Windows;
using Office = Microsoft.Office.Core;
using System.Windows.Input;
using Microsoft.Office.Interop.Outlook;

namespace OutlookContactsParser
{
    public static class ExpanderBehaviours
    {
        public static readonly DependencyProperty ExpandedCommand = EventBehaviourFactory
          .CreateCommandExecutionEventBehaviour(Expander.ExpandedEvent, "ExpandedCommand", typeof(ExpanderBehaviours));

        public static void SetExpandedCommand(DependencyObject o, ICommand value)
        {
            o.SetValue(ExpandedCommand, value);
        }

        public static ICommand GetExpandedCommand(DependencyObject o)
        {
            return o.GetValue(ExpandedCommand) as ICommand;
        }
    }
}
