/*
 * Adds a bindable Pass attached property for PasswordBox, whose own Password property cannot be
 * data-bound. Each change to Pass is copied into the box's Password.
 */
using System.Windows;

namespace OutlookContactsParser
{
    internal class PasswordBoxBehaviours
    {
        public static readonly DependencyProperty PassProperty =
            DependencyProperty.RegisterAttached("Pass", typeof(string), typeof(PasswordBoxBehaviours), new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = (obj, e) =>
                {
                    // The cast is unconditional, so attaching Pass to any element other than a
                    // PasswordBox throws InvalidCastException.
                    var passwordBox = (System.Windows.Controls.PasswordBox)obj;
                    string pass = PasswordBoxBehaviours.GetPass(passwordBox);
                    // Setting Password raises PasswordChanged rather than a change of Pass, so
                    // this callback does not call itself again.
                    passwordBox.Password = pass;
                }
            });

        public static string GetPass(DependencyObject obj)
        {
            return (string)obj.GetValue(PassProperty);
        }

        public static void SetPass(DependencyObject obj, string value)
        {
            obj.SetValue(PassProperty, value);
        }
    }
}
