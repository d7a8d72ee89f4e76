/*
 * Code-behind for a user control that only initializes its XAML-defined content.
 */
using System.Windows.Controls;

namespace BelbeFen.UC.UCLoad
{
    public partial class UcBlock : UserControl
    {
        public UcBlock()
        {
            InitializeComponent();
        }
    }
}
