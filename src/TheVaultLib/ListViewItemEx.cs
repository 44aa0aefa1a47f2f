using System.Windows.Forms;

namespace TheVaultLib
{
    /// <summary>
    /// List entry for a watched service: Text holds its display name, Tag its key name and user2
    /// the attributes read from WMI. A ListBox shows it by its display name.
    /// </summary>
    public class ListViewItemEx : ListViewItem
    {
        public string[] user2;

        public override string ToString()
        {
            return Text;
        }
    }
}
