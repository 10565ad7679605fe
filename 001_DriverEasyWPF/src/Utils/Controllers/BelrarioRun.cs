/*
 * Adds a bindable Content string to a text Run and copies every change of it into the Run's Text,
 * letting bindings drive the displayed text through Content.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;


namespace DriverEasyWPF.Utils.Controllers
{
    public class BelrarioRun : Run
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(string), typeof(BelrarioRun), new PropertyMetadata(OnTest));

        public string Content
        {
            get { return (string)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Runs when Content changes and puts the new value, possibly null, into Text.
        /// </summary>
        private static void OnTest(DependencyObject dependencyObject,
                                             DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject as Run != null)
            {
                (dependencyObject as Run).Text = e.NewValue as string;
            }
        }
    }
}
