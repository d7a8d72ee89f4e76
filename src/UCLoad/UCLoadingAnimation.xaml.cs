/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace BelbeFen.UC.UCLoad
{
    public partial class UcLoadingAnimation : UserControl
    {
        public UcLoadingAnimation()
        {
            InitializeComponent();
        }
    }
}
