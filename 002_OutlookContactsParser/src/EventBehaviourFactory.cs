using System;
using System.Windows;
using System.Windows.Input;

namespace OutlookContactsParser
{
    /// <summary>
    /// Makes attached ICommand properties that run their command when a routed event is raised on
    /// the element they are set on, with the element's DataContext as the parameter.
    /// </summary>
    public static class EventBehaviourFactory
    {
        public static DependencyProperty CreateCommandExecutionEventBehaviour(RoutedEvent routedEvent, string propertyName, Type ownerType)
        {
            var behaviour = new ExecuteCommandOnRoutedEvent(routedEvent);
            behaviour.Property = DependencyProperty.RegisterAttached(propertyName, typeof(ICommand), ownerType,
                new PropertyMetadata(null, behaviour.PropertyChanged));
            return behaviour.Property;
        }

        private class ExecuteCommandOnRoutedEvent
        {
            private readonly RoutedEvent routedEvent;

            public DependencyProperty Property { get; set; }

            public ExecuteCommandOnRoutedEvent(RoutedEvent routedEvent)
            {
                this.routedEvent = routedEvent;
            }

            public void PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
            {
                UIElement element = sender as UIElement;
                if (element == null)
                    return;
                // The handler is attached when a command is first set and taken off when it is
                // cleared, so replacing one command by another keeps a single handler.
                if (e.OldValue == null && e.NewValue != null)
                    element.AddHandler(routedEvent, new RoutedEventHandler(EventRaised));
                else if (e.OldValue != null && e.NewValue == null)
                    element.RemoveHandler(routedEvent, new RoutedEventHandler(EventRaised));
            }

            private void EventRaised(object sender, RoutedEventArgs e)
            {
                // A bubbling event raised by a nested element of the same kind is not this one's.
                if (e.OriginalSource != sender)
                    return;
                ICommand command = (ICommand)((DependencyObject)sender).GetValue(Property);
                FrameworkElement element = sender as FrameworkElement;
                object parameter = element != null ? element.DataContext : null;
                if (command != null && command.CanExecute(parameter))
                    command.Execute(parameter);
            }
        }
    }
}
