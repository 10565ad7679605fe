/*
 * Attached properties that let PasswordBox.Password take part in binding. Setting Attach to true
 * subscribes to the box's PasswordChanged, which copies typed text into the Password attached
 * property. Setting Password from a binding writes it into the box. IsUpdating marks the first
 * direction, so the change callback does not write the same text back into the box.
 */
using System.Windows;
using System.Windows.Controls;

namespace DriverEasyWPF.Models
{
    class PasswordHelper
    {
        /// <summary>
        /// The default is the empty string; the change callback acts only when the target is a
        /// PasswordBox.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordHelper),
                new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordHelper), new PropertyMetadata(false, Attach));

        /// <summary>
        /// A private per-box flag that is true only while PasswordChanged is copying the box's text
        /// outward.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordHelper));


        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            if (passwordBox != null)
            {
                // The handler is detached during the write, so assigning Password does not raise
                // PasswordChanged back into SetPassword. It is reattached afterwards, which leaves
                // a handler subscribed even when Attach was never set.
                passwordBox.PasswordChanged -= PasswordChanged;

                // When the change came from typing, the box already holds this text, so it is not
                // written again.
                if (!GetIsUpdating(passwordBox))
                {
                    passwordBox.Password = (string)e.NewValue;
                }
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            if (passwordBox == null)
                return;

            // An old value of true is unsubscribed first, so toggling Attach does not stack two
            // handlers on the same box.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            if (passwordBox != null)
            {
                // The flag is raised around SetPassword because OnPasswordPropertyChanged runs
                // synchronously inside that call and checks it to skip writing back.
                SetIsUpdating(passwordBox, true);
                SetPassword(passwordBox, passwordBox.Password);
                SetIsUpdating(passwordBox, false);
            }
        }
    }
}
