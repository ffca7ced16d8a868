/*
 * Fills a recycled shop list in which each recycled column holds numRows item slots. Init stores
 * the item array and the template, sets the title, and tells the recycler how many columns to
 * build. The recycler then calls BindShopItem for each column. That method first creates any
 * missing slots from the template and sizes the column, then binds items column by column and
 * hides the slots past the end of the data.
 */
using Engine;
using IXBERO.Core;
using UnityEngine;

public class ShopItemsController : PopupController
{

	public int numRows = 2;

	private RomanWars _RW;
	public RomanWars RW
	{
		get
		{
			if (_RW == null)
				_RW = RomanWars.Instance;
			return _RW;
		}
	}
    
    private object[] _sourceItems;
    private GameObject _itemTemplate;
    private string _title;


    ShopItemsView shopItemsView { get { return (ShopItemsView)popupView; } }

    /// <summary>
    /// A null item array counts as zero items, so Init with null builds zero columns.
    /// </summary>
    int NumberOfItems { get { return _sourceItems == null ? 0 : _sourceItems.Length; } }
    int NumberOfRows { get { return numRows; } }

	public void Init(GameObject itemTemplate, object[] shopItemObjectList, int itemsPerPage, string title)
    {
        _title = title;
        _sourceItems = shopItemObjectList;
        _itemTemplate = itemTemplate;

        if (shopItemsView.shopTitle != null)
            shopItemsView.shopTitle.text = _title;


        // The column count is a ceiling division: 7 items in 2 rows gives (7+2-1)/2 = 4 columns,
        // and the last column holds one item.
        if (shopItemsView.RecyclerView != null)
			shopItemsView.RecyclerView.Initialize(
                (NumberOfItems+NumberOfRows-1)/NumberOfRows, BindShopItem);
    }

	public void BindShopItem(GameObject go, int colIndex)
	{
		ShopItems columnItems = go.GetComponent<ShopItems>();

		EnsureItems(columnItems);
		// Set up each column's state
		int numItemsInColumn = Mathf.Min(NumberOfRows, (NumberOfItems - colIndex * NumberOfRows));
		// If there's nothing to bind from data here, simply disable the slot
		for (int j = 0; j < NumberOfRows; j++)
		{
			if (j >= numItemsInColumn)
				columnItems.items[j].gameObject.SetActive(false);
			else
			{
				int itemNum = colIndex * NumberOfRows + j;
				PrepareShopItem(columnItems.items[j], _sourceItems[itemNum]);
				columnItems.items[j].gameObject.SetActive(true);
			}
		}
	}

	private void PrepareShopItem(ShopItem shopItem, object sourceItem)
	{
        shopItem.Init(sourceItem, this);

		// Assigning onClick replaces any earlier handler, so after a recycled slot is rebound,
		// only the current item responds to a click.
		UIEventListener.Get(shopItem.gameObject).onClick = (go) => {
			shopItem.ButtonClick();
		};
	}

	#region Instantiate items

	private void EnsureItems(ShopItems column)
	{
		int count = column.items.Length;

		UIWidget buttonWidget = _itemTemplate.GetComponent<UIWidget>();
		UIWidget columnWidget = column.GetComponent<UIWidget>();
		columnWidget.width = buttonWidget.width;
		columnWidget.height = buttonWidget.height * count;
		int delta = buttonWidget.height;

		int space = shopItemsView.RecyclerView.itemSpacing;
		for (int i = 0; i < count; i++)
		{
			if (column.items[i] == null)
			{
				// Prepare the scene
				GameObject go = GameObject.Instantiate(_itemTemplate);
				go.transform.parent = column.transform;
				go.name = "item[" + i + "]";
				// Spaces the slots evenly along y around the column origin: with count 2, delta
				// 100 and space 10, slot 0 sits at y=55 and slot 1 at y=-55.
				go.transform.localPosition = new Vector3(0, (count - 2 * i - 1) * (delta + space) / 2, 0);
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;

				// Get the ShopItem
				ShopItem shopItem = go.GetComponent<ShopItem>();
				if (shopItem == null)
				{
					shopItem = go.AddComponent<ShopItem>();
					Debug.LogError("ShopItem instantiated from prefab with no ShopItem component");
				}

				column.items[i] = shopItem;
			}
		}
	}

	#endregion

    public void OpenMainMenu()
	{
		Close();

		Popup shopPopup = PopupManager.Instance.CreatePopup<ShopView>();
		PopupManager.Instance.ShowPopup(shopPopup);
	}

    public void SetFromShop(bool fromshop)
    {
        shopItemsView.ShowMainMenuButton(fromshop);
    }
}
