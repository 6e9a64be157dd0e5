/*
 * Gives the XAML style resource dictionary a public parameterless constructor so it can be created
 * from code or markup.
 */
using System.Windows;

namespace PIG.Styles
{
    public partial class RevitStyles : ResourceDictionary
    {
        public RevitStyles() { }
    }
}
