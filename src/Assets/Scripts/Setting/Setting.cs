/*
 * Persistent singleton that owns the game's assets and the player's save. It loads the save from
 * PlayerPrefs in Init and writes it back on pause, on quit and after every lock change. Init must
 * run before the lock helpers, because they read ds. COIN mirrors ds.coin so other code can
 * observe the balance. Lock keys are nameObj followed by id, and part keys also carry a slot
 * prefix from 0 to 7.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System.Linq;

public class Setting : MonoBehaviour {
	private static Setting _inst;
	public static Setting Inst {
		get {
			// Looks through every loaded Setting, including inactive ones, takes the first one
			// flagged isScene, and caches it.
			if (!_inst)
				_inst = Resources.FindObjectsOfTypeAll<Setting> ().FirstOrDefault (x => x.isScene);
			return _inst;
		}
	}
	public bool isScene;

	void Start () {
		// Only the instance that Inst resolves survives scene loads; any other copy, such as one
		// in a newly loaded scene, destroys itself.
		if (Inst == this) {
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	public AccountBase ab;
	public DataBase db;
	public GameBase gb;
	public DataSave ds;

	public IntReactiveProperty COIN = new IntReactiveProperty ();

	public void Init () {
		ds = LoadProgress ();
		COIN.Value = ds.coin;
		// Each change to COIN is copied into ds.coin, so SaveProgress stores the current balance;
		// AddTo ends the subscription when this component is destroyed.
		COIN.Subscribe (x => ds.coin = COIN.Value).AddTo (this);
	}

	public DataSave LoadProgress () {
		if (!PlayerPrefs.HasKey ("data")) {
			DataSave ds = new DataSave ();
			ds.coin = 0;
			ds.version = 0;

			ds.itemLockList = new List<DataSave.ItemLock> ();
			// Reads Inst.db rather than db, so the singleton's database seeds the save even when
			// this is called on another copy.
			List<DataBase.ItemLock> itemLockLis = Inst.db.lockList;
			foreach (DataBase.ItemLock item in itemLockLis) {
				// Skips free items (cost 0) and keys already added; for example nameObj "scope"
				// with id 3 gives the key "scope3".
				if (ds.itemLockList.All (x => x.nameObjId != item.nameObj + item.id)
					&& item.cost != 0) {
					if (item.nameObj == "part")//одна деталь может быть во многих состовляющих (выбор открыть 1 часть 2-8)
					{
						// A part gets eight keys, one per slot, "0part5" to "7part5" for id 5,
						// matching the choose prefix that the overloads below add.
						for (int i = 0; i < 8; i++)
							ds.itemLockList.Add (new DataSave.ItemLock (i + item.nameObj + item.id, true));
					} else
						ds.itemLockList.Add (new DataSave.ItemLock (item.nameObj + item.id, true));
				}
			}
			// Eight empty part lists, one per slot, so code that indexes slots 0 to 7 finds an
			// entry.
			ds.partEquipLis = new List<DataSave.PartSet> ();
			for (int i = 0; i < 8; i++)
				ds.partEquipLis.Add (new DataSave.PartSet (new List<int> ()));
			//по умолчанию, что бы архитектура не пыталась манипулировать оружием которого еще нет в обличии при разобранном оружии (то есть
			//модель при расборе больше не имеет тех частей обвеса которые были до ребра оружия)

			PlayerPrefsSerializer.Save ("data", ds);
			return ds;
		} else
			return (DataSave)PlayerPrefsSerializer.Load ("data");
	}
	public void SaveProgress () {
		PlayerPrefsSerializer.Save ("data", ds);
	}
	void OnApplicationPause () {
		SaveProgress ();
	}
	void OnApplicationQuit () {
		SaveProgress ();
	}
	public bool GetSaveLockValue (string nameObjId) {
		return ds.itemLockList.Any (x => x.nameObjId == nameObjId && x.isLock);
	}
	public bool GetSaveLockValue (string nameObjId, int choose) {
		return ds.itemLockList.Any (x => x.nameObjId == choose + nameObjId && x.isLock);
	}
	/// <summary>
	/// Searches by id, then by name; an unknown pair logs a warning and returns 0, the same value
	/// as a free item.
	/// </summary>
	public int GetCostValue (string nameObj, int id = 0) {
		foreach (DataBase.ItemLock itemLock in db.lockList) {
			if (itemLock.id == id) {
				if (nameObj == itemLock.nameObj) {
					return itemLock.cost;
				}
			}
		}
		Debug.LogWarning ("Цена не найдена <b>" + nameObj + " " + id + "</b>");
		return 0;
	}
	/// <summary>
	/// An unknown key changes nothing, but the save is still written.
	/// </summary>
	public void OnLockSaveItem (string nameObjId, bool isLock = false) {
		if (ds.itemLockList.Any (x => x.nameObjId == nameObjId))
			ds.itemLockList.First (x => x.nameObjId == nameObjId).isLock = isLock;
		SaveProgress ();
	}
	public void OnLockSaveItem (string nameObjId, bool isLock, int choose) {
		if (ds.itemLockList.Any (x => x.nameObjId == choose + nameObjId))
			ds.itemLockList.First (x => x.nameObjId == choose + nameObjId).isLock = isLock;
		SaveProgress ();
	}
	/// <summary>
	/// Clears the lock flag on every entry and saves.
	/// </summary>
	public void OnLockAllItem () {
		foreach (DataSave.ItemLock itemLock in ds.itemLockList) {
			itemLock.isLock = false;
		}
		SaveProgress ();
	}
}
