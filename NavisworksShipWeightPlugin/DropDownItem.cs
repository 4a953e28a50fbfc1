/*
 * Pairs a display name with an image for drop-down entries; ToString returns the name so list
 * controls show it as text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NavisworksShipWeightPlugin
{
    public class DropDownItem
    {
        public string Name { get; set; }
        public Image Image { get; set; }

        public DropDownItem(string name, Image img)
        {
            Name = name;
            Image = img;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
