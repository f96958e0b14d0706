/*
 * Lets a drag on its Image orbit the pivot, forwards pointer down and up to static subjects shared
 * by every instance, and tweens pivot and camera back to their start, offset when isOffset is set.
 * Subscriptions end when the pad is disabled and are made again when it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;

public class TouchPad : MonoBehaviour {
	public static Subject<PointerEventData> onDownPointer = new Subject<PointerEventData> ();
	public static Subject<PointerEventData> onUpPointer = new Subject<PointerEventData> ();

	[Header ("Настройки")]
	public float kSensitivity = 0.3f;
	public float defaultZoom = 60;
	public Vector3 offsetV3;

	[Header ("Объекты")]
	public Camera cam;
	public Transform pivotTrans;

	[Header ("Параметры")]
	public bool isOffset;
	public Vector2 angleV2;
	Vector3 camStartV3;

	void Awake () {
		camStartV3 = cam.transform.localPosition;
	}

	void OnEnable () {
		Image image = GetComponent<Image> ();
		image.OnPointerDownAsObservable ().TakeUntilDisable (this).Subscribe (onDownPointer.OnNext);
		image.OnPointerUpAsObservable ().TakeUntilDisable (this).Subscribe (onUpPointer.OnNext);
		image.OnDragAsObservable ().TakeUntilDisable (this).Subscribe (e => Orbit (e.delta.x * kSensitivity, e.delta.y * kSensitivity));
	}

	public void Orbit (float x, float y) {
		// Yaw is unbounded and pitch is held within ±80: from zero, a drag of (10, 300) at
		// sensitivity 0.3 adds (3, 90), so pitch stops at 80.
		angleV2 = new Vector2 (angleV2.x + x, Mathf.Clamp (angleV2.y + y, -80, 80));
		pivotTrans.localRotation = Quaternion.Euler (-angleV2.y, angleV2.x, 0);
	}

	public void SetZoom (float zoom) {
		cam.fieldOfView = zoom;
	}

	public void GoStart (bool isAnima) {
		float tDur = isAnima ? 0.5f : 0;
		angleV2 = Vector2.zero;
		pivotTrans.DORotateQuaternion (Quaternion.identity, tDur);
		cam.transform.DOLocalMove (camStartV3 + (isOffset ? offsetV3 : Vector3.zero), tDur);
	}
}
