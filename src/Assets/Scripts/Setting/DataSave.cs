/*
 * Player progress stored under one PlayerPrefs key by Setting: coins, a version, lock flags keyed
 * by name-and-id strings, and one equipped-part list per slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DataSave {
	[Serializable]
	public class ItemLock {
        public string nameObjId;
        public bool isLock;

        public ItemLock(string nameObjId, bool isLock)
        {
            this.nameObjId = nameObjId;
            this.isLock = isLock;
        }
    }
    [Serializable]
    public class PartSet {
        public List<int> numEquipPart;

        public PartSet(List<int> numEquipPart)
        {
            this.numEquipPart = numEquipPart;
        }
    }

    public int coin;
    public int version;
    public List<ItemLock> itemLockList;
    public List<PartSet> partEquipLis;


}
