/*
 * Shows a text tip: Content is redeclared as a string dependency property whose change callback
 * copies each new value into tbContent.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenmeVex.Controls.UserControl
{
    public partial class PopTipUC : System.Windows.Controls.UserControl
    {
        public PopTipUC()
        {
            InitializeComponent();
            // Must run after InitializeComponent creates tbContent; moving from the null default
            // to "" fires the callback once.
            Content = "";
            this.DataContext = this;
        }

        #region 属性
        public new string Content
        {
            set { SetValue(ContentProperty, value); }
            get { return (string)GetValue(ContentProperty); }
        }

        /// <summary>
        /// Hiding the inherited Content means assigned text fills tbContent instead of replacing
        /// the control's markup.
        /// </summary>
        public static new readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(string), typeof(PopTipUC), new FrameworkPropertyMetadata(new PropertyChangedCallback(ChangeContent)));

        private static void ChangeContent(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PopTipUC uc = (PopTipUC)d;
            uc.tbContent.Text = e.NewValue as string;
        }
        #endregion
    }
}
