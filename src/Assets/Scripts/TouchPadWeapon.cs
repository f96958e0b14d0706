/*
 * Aims a weapon from drag gestures on this UI image. Drags move the crosshair transform
 * rayCasterTrans in world space. A timer casts a ray from the weapon camera through the crosshair
 * to turn the weapon and size the laser dot. A per-frame loop adds random sway and, while aiming,
 * moves the camera and weapon onto the crosshair. Subscriptions are made in OnEnable and end on
 * disable, so enabling again rebuilds them; in edit mode none are made.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using System;

public class TouchPadWeapon: MonoBehaviour {
	[Header ("Настройки")]
	public float kSensitivity = 5;
	public float fieldOfView = 35;
	public float fieldOfViewAim = 25;

	/// <summary>
	/// Counts down after each aim toggle; while it is positive, aiming eases toward the crosshair,
	/// and after that it snaps. Reset to 0.5 s whenever isAim changes.
	/// </summary>
	private float timeerAim = 0.5f;


	public GameMode gameMode;
	public Camera cam;
	public Camera camWeapon;
	public Transform trans;

	[Header ("Префабы и Объекты")]
	public GameObject [] decalShotPrefabM;
	public Transform laserPointTrans;

	public Vector3 camPositon;
	public Vector2 shakeAimV2;

	[Header ("Параметры")]
	public Vector3 downPointV3;
	public Vector3 dragPointV3;
	public Vector3 pointV3;
	public Vector3 deltaDragV3;
	public BoolReactiveProperty isAim = new BoolReactiveProperty ();



	[Header ("Прицел")]
	public Transform rayCasterTrans;
	[Header ("Мишени")]
	public MeshRenderer [] targetMesh;
	public Color [] materialLightColor;
	public Color [] haloLightColor;

	Image image;
	void OnEnable () {
		if (cam == null)
			cam = Camera.main;

		if (image == null)
			image = GetComponent<Image> ();

		// In edit mode cam and image are still resolved, but no input, aim or target subscriptions
		// are made.
		if (gameMode.isEditMode.Value)
			return;
		SetCamPos ();
		isAim.Value = false;

		image.OnBeginDragAsObservable ().TakeUntilDisable (this).Subscribe (e => {
			// Both points start at the touch, so the first drag step is measured from here.
			downPointV3 = cam.ScreenToWorldPoint (e.position);
			dragPointV3 = cam.ScreenToWorldPoint (e.position);
		});

		image.OnDragAsObservable ().TakeUntilDisable (this).Subscribe (e => {
			pointV3 = cam.ScreenToWorldPoint (e.position);
			// Uses only the world-space change since the last drag event, with z dropped and
			// scaled by kSensitivity; a 0.1 move right with sensitivity 5 shifts the crosshair
			// 0.5.
			deltaDragV3 = pointV3 - dragPointV3;
			deltaDragV3 = new Vector3 (deltaDragV3.x, deltaDragV3.y, 0) * kSensitivity;
			rayCasterTrans.position += deltaDragV3;
			dragPointV3 = pointV3;
		});
		//----Прицел направленный луч мира
		Observable.Interval (TimeSpan.FromSeconds (0.1f)).TakeUntilDisable (this).Subscribe (_ => {
			RaycastHit hit;
			// The ray runs from the weapon camera through the crosshair. The laser dot scale is 70
			// divided by hit distance, clamped to 0..1, so it is full size up to 70 units and half
			// size at 140.
			if (Physics.Raycast (rayCasterTrans.position, rayCasterTrans.position - camWeapon.transform.position, out hit)) {
				laserPointTrans.localScale = Vector3.one * Mathf.Clamp01 (70 / hit.distance);
			}
			// When not aiming the weapon turns toward the hit point; when aiming its local
			// rotation stays zero, because the camera and weapon move instead.
			if (!isAim.Value) {
				trans.DOLookAt (hit.point, 0.1f);
			} else {
				trans.localRotation = Quaternion.identity;
			}
		});

		// The sway offset is rerolled every 0.5 s within plus or minus shakeAimV2 on each axis.
		Vector3 V3Rand = new Vector3 (UnityEngine.Random.Range (-shakeAimV2.x, shakeAimV2.x),
			UnityEngine.Random.Range (-shakeAimV2.y, shakeAimV2.y));
		Observable.Interval (TimeSpan.FromSeconds (0.5f)).TakeUntilDisable (this).Subscribe (_ => {
			V3Rand = new Vector3 (UnityEngine.Random.Range (-shakeAimV2.x, shakeAimV2.x),
				UnityEngine.Random.Range (-shakeAimV2.y, shakeAimV2.y));
		});
		Observable.EveryUpdate ().TakeUntilDisable (this).Subscribe (_ => {
			Vector3 v3Temp = rayCasterTrans.localPosition;
			// Pistols scale sway by trigger push clamped to 0.5..1; other weapons use 2.5 while
			// the trigger is held and 0.5 otherwise. The offset is added every frame, so the
			// crosshair drifts until it reaches the limits of ±2 by ±1.5.
			if (gameMode.currentWeapon.typeWeapon == Weapon.TypeWeapon.pistol)
				v3Temp += V3Rand * Mathf.Clamp (gameMode.triggerPush.Value, 0.5f, 1f);
			else
				v3Temp += V3Rand * (gameMode.isTrigger.Value ? 2.5f : 0.5f);
			rayCasterTrans.localPosition = new Vector3 (Mathf.Clamp (v3Temp.x, -2, 2),
				Mathf.Clamp (v3Temp.y, -1.5f, 1.5f), 0);

			if (isAim.Value) {
				timeerAim -= Time.deltaTime;
				// For 0.5 s after aim starts, the camera and weapon lerp toward the crosshair plus
				// per-scope offsets; after that they follow it exactly. offsetCamAim and offsetAim
				// need an entry for each numEquipScope value.
				if (timeerAim > 0) {
					camWeapon.transform.position = Vector3.Lerp (camWeapon.transform.position,
						new Vector3 (rayCasterTrans.position.x, rayCasterTrans.position.y, camWeapon.transform.position.z) + gameMode.currentWeapon.offsetCamAim [gameMode.numEquipScope.Value],
						Time.deltaTime * 10f);

					gameMode.mainWeaponTrans.position = Vector3.Lerp (gameMode.mainWeaponTrans.position,
						new Vector3 (rayCasterTrans.position.x, rayCasterTrans.position.y, gameMode.mainWeaponTrans.position.z) + gameMode.currentWeapon.offsetAim [gameMode.numEquipScope.Value],
						Time.deltaTime * 10f);
				} else {
					camWeapon.transform.position = new Vector3 (rayCasterTrans.position.x, rayCasterTrans.position.y, camWeapon.transform.position.z) + gameMode.currentWeapon.offsetCamAim [gameMode.numEquipScope.Value];

					gameMode.mainWeaponTrans.position = new Vector3 (rayCasterTrans.position.x, rayCasterTrans.position.y, gameMode.mainWeaponTrans.position.z) + gameMode.currentWeapon.offsetAim [gameMode.numEquipScope.Value];
				}
			}
		});

		gameMode.ammo.TakeUntilDisable (this).Subscribe (x => {
			// With no ammo left, the target animation plays forward and targets fade to colour
			// index 0; any other count plays it back and uses index 1. Each target needs a Light,
			// and both colour arrays need two entries.
			if (x == 0) {
				VStateAnimator.PlayAnima ("target", 0.6f, 0, 1, Ease.Linear, true);
				foreach (MeshRenderer m in targetMesh) {
					m.material.DOColor (materialLightColor [0], 0.2f);
					m.GetComponent<Light> ().DOColor (haloLightColor [0], 0.2f);
				}
			} else {
				VStateAnimator.PlayAnima ("target", 0.6f, 1, 0, Ease.Linear, true);
				foreach (MeshRenderer m in targetMesh) {
					m.material.DOColor (materialLightColor [1], 0.2f);
					m.GetComponent<Light> ().DOColor (haloLightColor [1], 0.2f);
				}
			}
		});
		gameMode.isLaser.TakeUntilDisable (this).Subscribe (b => {
			laserPointTrans.gameObject.SetActive (b);
			// The plain crosshair sprite on the laser's parent shows only when neither laser nor
			// aim is on; the isAim handler below keeps the same rule.
			laserPointTrans.parent.GetComponent<SpriteRenderer> ().enabled = !b && !isAim.Value;
		});

		VButton.onClick
			.Where (x => x.nameObject == "aim")
			.TakeUntilDisable (this)
			.Subscribe (_ => {
				isAim.Value = !isAim.Value;
			});

		// The handler runs one frame after each change. ReactiveProperty emits its current value
		// on subscribe, so it also runs once with false after enabling.
		isAim
			.DelayFrame (1)
			.TakeUntilDisable (this)
			.Subscribe (b => {
				VButton.GetButton ("aim").state.Value = b ? 1 : 0;
				if (gameMode.currentWeapon.aimCanvasObj != null)
					gameMode.currentWeapon.aimCanvasObj.SetActive (b);

				laserPointTrans.parent.GetComponent<SpriteRenderer> ().enabled = !b && !gameMode.isLaser.Value;

				// Restarting timeerAim makes the per-frame loop ease again after the toggle.
				float tDur = 0.5f;
				timeerAim = tDur;
				camWeapon.DOFieldOfView (b ? fieldOfViewAim : fieldOfView, tDur);
				// Leaving aim moves the weapon back and resets the camera. Over ten 0.01 s ticks
				// it scales the crosshair offset by 0.89 each time, to about 0.31 of where it
				// started.
				if (!b) {
					gameMode.mainWeaponTrans.DOMove (b ? gameMode.currentWeapon.fireModeCamAimPositon : 
						gameMode.currentWeapon.fireModeCamPositon, tDur);
					SetCamPos ();
					Observable.Interval (TimeSpan.FromSeconds (0.01)).TakeUntilDisable (this).Take (10).Subscribe (_ => {
						Vector3 v3Temp = rayCasterTrans.localPosition;
						v3Temp *= 0.89f;
						rayCasterTrans.localPosition = new Vector3 (Mathf.Clamp (v3Temp.x, -2, 2),
							Mathf.Clamp (v3Temp.y, -1.5f, 1.5f), 0);
					});
				} else {
					// Entering aim moves only the weapon's z: scope 2 uses the aim-position depth,
					// and other scopes use the normal fire depth.
					if(gameMode.numEquipScope.Value==2)
						gameMode.mainWeaponTrans.DOMoveZ (gameMode.currentWeapon.fireModeCamAimPositon.z, tDur);
					else
						gameMode.mainWeaponTrans.DOMoveZ (gameMode.currentWeapon.fireModeCamPositon.z, tDur);
				}
			});
	}

	/// <summary>
	/// Eases the weapon camera back to camPositon, zero rotation and the normal field of view over
	/// 0.5 s.
	/// </summary>
	void SetCamPos () {
		float tDur = 0.5f;
		camWeapon.transform.DOLocalMove (camPositon, tDur);
		camWeapon.transform.DORotateQuaternion (Quaternion.identity, tDur);
		camWeapon.DOFieldOfView (fieldOfView, tDur);
	}

	public void RayShot () {
		RaycastHit hit;
		// Uses the same ray as the aim timer. Colliders tagged "target" get decal 0 at scale 1,
		// and other surfaces get decal 1 at scale 2; a miss spawns nothing.
		if (Physics.Raycast (rayCasterTrans.position, rayCasterTrans.position - camWeapon.transform.position, out hit)) {
			if (hit.collider.tag == "target") {
				SpawnDecal (hit, decalShotPrefabM [0], 1f);
			} else {
				SpawnDecal (hit, decalShotPrefabM [1], 2);
			}
		}

		// Recoil: the crosshair moves up 0.2 on each of two frames and down 0.1 on each of four,
		// all starting together, so the net shift is zero unless clamping cuts it.
		Vector3 v3Temp = rayCasterTrans.localPosition;
		Observable.EveryUpdate ().TakeUntilDisable (this).Take (2).Subscribe (_ => {
			v3Temp = rayCasterTrans.localPosition;
			v3Temp += Vector3.up * 0.2f;
			rayCasterTrans.localPosition = new Vector3 (Mathf.Clamp (v3Temp.x, -2, 2),
				Mathf.Clamp (v3Temp.y, -1.5f, 1.5f), 0);
		});

		Observable.EveryUpdate ().TakeUntilDisable (this).Take (4).Subscribe (_ => {
			v3Temp = rayCasterTrans.localPosition;
			v3Temp += Vector3.down * 0.1f;
			rayCasterTrans.localPosition = new Vector3 (Mathf.Clamp (v3Temp.x, -2, 2),
				Mathf.Clamp (v3Temp.y, -1.5f, 1.5f), 0);
		});
	}
		
	void SpawnDecal (RaycastHit hit, GameObject prefab, float scale = 1) {
		// The decal faces into the surface and is parented to the hit collider so it moves with
		// it. It is pulled 0.1 back out along the normal and spun to a random angle around its
		// facing axis.
		var impactGameObject = Instantiate (prefab, hit.point, Quaternion.LookRotation (-hit.normal));
		impactGameObject.transform.localScale = Vector3.one * scale;
		impactGameObject.transform.SetParent (hit.collider.transform);
		impactGameObject.transform.position -= impactGameObject.transform.forward * 0.1f;
		impactGameObject.transform.Rotate (Vector3.forward, UnityEngine.Random.Range (-180.0f, 180.0f));
	}

	/// <summary>
	/// Hides the aim overlay, because the isAim handler no longer runs once disabled.
	/// </summary>
	void OnDisable () {
		if (gameMode.currentWeapon.aimCanvasObj != null)
			gameMode.currentWeapon.aimCanvasObj.SetActive (false);
	}
}
