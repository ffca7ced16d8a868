/*
 * Sets up a game list item from a cross-sell item and a promo string.
 */
using IXBERO.Cloud;
using LanvoRix.CrossSelling;

namespace LanvoRix.UI.GameList
{
    public interface IOtherGameItem
    {
        void Init(CrossSellItem contents, string promo);
    }
}
