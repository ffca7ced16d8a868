/*
 * Builds one icon per cross-sell item for a given friend by cloning a hidden template under the
 * template's parent. Initialise stores the friend, builds a BrareVo.GameLevelList from that friend
 * and the cross-sell instance that every icon shares, and subscribes to the loader's IconsLoaded
 * event. If icons have already loaded once, it populates straight away from the loader's current
 * items. Every later IconsLoaded event adds another full set of clones from the event's items, and
 * OnDestroy removes the subscription.
 */
using System;
using BERW;
using IXBERO;
using IXBERO.Cloud;
using LanvoRix;
using LanvoRix.CrossSelling;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;


namespace BERW
{
    public class OtherGamesComparator : MonoBehaviour
    {
        [SerializeField]
        private GameObject friendGameIconTemplate;

        private CrossSellLoader _csl;
        private BrareVo.GameLevelList _gamesList;
        private IFriend _friendData;

        public void Initialise(IFriend friendData)
        {
            _friendData = friendData;
            _gamesList = new BrareVo.GameLevelList(friendData, CrossSellInstance.Get());
            // Hiding the template keeps it out of view; clones copy this inactive state and are
            // switched on only after Init in PopulateGamesList.
            friendGameIconTemplate.SetActive(false);

            _csl = CrossSellInstance.Get();
            SubscribeEvents();

            if (_csl.HasLoadedIconsAndSettingsAtleastOnce)
            {
                PopulateGamesList(_csl.Items);
            }
        }

        private void OnDestroy()
        {
            UnsubscribeEvents();
        }

        private void PopulateGamesList(List<CrossSellItem> items)
        {
            foreach (CrossSellItem item in items)
            {
                GameObject gameItem = Instantiate(friendGameIconTemplate);
                gameItem.GetComponent<FriendGameIcon>().Init(item, _gamesList, _friendData);
                gameItem.transform.SetParent(friendGameIconTemplate.transform.parent);
                gameItem.transform.localScale = Vector3.one;
                gameItem.SetActive(true);
            }
        }

        private void HandleIconsLoaded(object sender, CrossSellLoadingEventArgs e)
        {
            PopulateGamesList(e.Items);
        }


        private void SubscribeEvents()
        {
            _csl.IconsLoaded += HandleIconsLoaded;
        }

        private void UnsubscribeEvents()
        {
            if (_csl != null)
            {
                _csl.IconsLoaded -= HandleIconsLoaded;
            }
        }
    }
}
