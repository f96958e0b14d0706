/*
 * Asset listing lockable items with their cost codes, plus a coin amount for ads; Setting reads
 * lockList to seed a new save and to look up costs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataBase : ScriptableObject {
	[Serializable]
	public class ItemLock {
        public string nameObj;
        public int id;
		[Tooltip("0_Открыто -1_Закрыто рекламой 2_Закрыто монетой")]
        public int cost;

        public ItemLock(string nameObj, int id, int cost)
        {
            this.nameObj = nameObj;
            this.id = id;
            this.cost = cost;
        }
    }

	public List<ItemLock> lockList;
	public int coinForAds = 50;
}
