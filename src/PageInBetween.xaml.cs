/*
 * Keeps the two middle grid columns at a fixed menu width, with flexible outer margins on wide
 * layouts, and lets the middle columns share all the space on narrow ones.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PageInBetween.xaml
    /// </summary>
    public partial class PageInBetween : UserControl
    {
        private static readonly int DEFAULT_MENU_WIDTH = 520;

        public PageInBetween()
        {
            InitializeComponent();
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size newSize = e.NewSize;
            // Above 1040 pixels (twice 520), columns 2 and 3 get 520 pixels each and columns 1 and
            // 4 split the rest; at 1040 or less the outer columns collapse to zero.
            if (newSize.Width > DEFAULT_MENU_WIDTH * 2)
            {
                Column1.Width = Column4.Width = new GridLength(1, GridUnitType.Star);
                Column2.Width = Column3.Width = new GridLength(DEFAULT_MENU_WIDTH, GridUnitType.Pixel);
            }
            else
            {
                Column1.Width = Column4.Width = new GridLength(0, GridUnitType.Pixel);
                Column2.Width = Column3.Width = new GridLength(1, GridUnitType.Star);
            }
        }
    }
}
