/*
 * Spawns a random number of item prefabs at this object's position, taking each item's index from
 * a static table that all instances of this component share. SelectRandomItem fills the table by
 * weighted sampling, and DropStart walks it with a static cursor. DropStart rebuilds the table
 * when the cursor passes the end or meets an index outside this instance's Items list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Drops a boss's items from a table of item indices that was shuffled ahead of time. Each drop
/// uses up one entry.
/// </summary>
public class NewBossItem : MonoBehaviour {

    [System.Serializable]
    public class DropItemInfo
    {
        public GameObject _objPrefab;
        public string ItemName = "name";
        /// <summary>
        /// Weight of this item in the table; zero keeps it out entirely.
        /// </summary>
        public int DropRate = 100;
    }

    public List<DropItemInfo> Items;

    private static int[] DropItems = null;
    private static int ItemIndex = 0;
    private GameObject _objItem;
    public int MinValue = 1;
    public int MaxValue = 3;

    public void DropStart()
    {
        if (DropItems == null)
        {
            DropItems = SelectRandomItem();
            ItemIndex = 0;
            
        }
        else if (ItemIndex > DropItems.Length - 1)
        {
            DropItems = SelectRandomItem();
            ItemIndex = 0;
        }

        int value = MaxValue - MinValue;
        int nItemCount = 0;
        if (value > 0)
        {
            // Random.Range on ints excludes its upper bound, so the count runs from MinValue to
            // MaxValue - 1: with 1 and 3 it is 1 or 2. Nothing drops unless MaxValue exceeds
            // MinValue.
            nItemCount = MinValue + Random.Range(0, value);
        }
        if (nItemCount > 0)
        {
            Debug.Log("Boss Item : " + nItemCount);
            for (int i = 0; i < nItemCount; i++)
            {
                // The shared table may have been built from another instance's longer list, so an
                // out-of-range index also forces a rebuild.
                if (ItemIndex > DropItems.Length - 1 || Items.Count - 1 < DropItems[ItemIndex])
                {
                    DropItems = SelectRandomItem();
                    ItemIndex = 0;
                }
                if (Items[DropItems[ItemIndex]]._objPrefab != null)
                {
                    _objItem = Instantiate(Items[DropItems[ItemIndex]]._objPrefab, gameObject.transform.position, Quaternion.identity) as GameObject;
                    if (NewGameManager.Instance != null)
                    {
                        if (NewGameManager.Instance.Items == null)
                        {
                            NewGameManager.Instance.Items = new List<GameObject>();
                        }

                        NewGameManager.Instance.Items.Add(_objItem);
                    }

                    if (_objItem != null)
                    {
                        ItemInfo objItemInfo = _objItem.GetComponentInChildren<ItemInfo>();
                        if (objItemInfo != null)
                        {
                            objItemInfo.isShmup = true;
                        }
                        _objItem = null;
                    }
                }
                // The entry is used up even when its prefab is null.
                ItemIndex++;
            }
        }
    }

    /// <summary>
    /// Rejection sampling: each slot picks an item uniformly and keeps it with chance DropRate /
    /// highest DropRate, otherwise it retries. Rates 100 and 50 give 150 slots, about two-thirds of
    /// them holding the first item. Returns null when the list is null or empty, or the rates sum
    /// to zero or less.
    /// </summary>
    public int[] SelectRandomItem()
    {
        int nSelect;
        int nMaxRate;
        int nTotalRate;

        if (Items != null && Items.Count > 0)
        {
            int nSelectRand;
            nSelect = -1;
            nMaxRate = -1;
            nTotalRate = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].DropRate > nMaxRate)
                {
                    nMaxRate = Items[i].DropRate;
                }
                nTotalRate += Items[i].DropRate;
            }

            if (nTotalRate > 0)
            {
                int[] nDropItems = new int[nTotalRate];
                int nSelectIndex = 0;

                while (nSelectIndex < nTotalRate)
                {
                    nSelect = Random.Range(0, Items.Count);
                    nSelectRand = Random.Range(0, nMaxRate);
                    if (nSelectRand < Items[nSelect].DropRate)
                    {
                        nDropItems[nSelectIndex] = nSelect;
                    }
                    else
                    {
                        continue;
                    }
                    nSelectIndex++;
                }

                return nDropItems;
            }
        }

        return null;
    }

}
