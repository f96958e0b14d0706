/*
 * Moves and rotates an object between a start pose and an end pose, driven by a 0..1 value. The
 * static methods find every animator with a matching name, inactive ones included. They either set
 * the value at once or tween it with DOTween, and the OnEnable subscription turns each value into
 * a pose.
 */
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;

/*
Компонент анимации между двумя состояниями объекта по значению 0..1
_________________________________________

*/
public class VStateAnimator : MonoBehaviour
{
    public string nameAnimator;

    public bool isScene = true;

    [Header("Состояния")]
    public Vector3 posStart;
    public Vector3 posEnd;
    public Vector3 rotStart;
    public Vector3 rotEnd;

    public FloatReactiveProperty value;

    private Tween tween;

    private void OnEnable()
    {
        // The reactive property sends its current value on subscribe, so a re-enabled object snaps
        // to its latest pose. Lerp and Slerp clamp, so 1.5 gives the end pose.
        value.TakeUntilDisable(gameObject).Subscribe(x =>
        {
            transform.localPosition = Vector3.Lerp(posStart, posEnd, x);
            transform.localRotation = Quaternion.Slerp(Quaternion.Euler(rotStart), Quaternion.Euler(rotEnd), x);
        });
    }

    public static void SetStateValue(string nameAnimator, float stateValue)
    {
        foreach (var animator in Resources.FindObjectsOfTypeAll<VStateAnimator>().Where(x => x.nameAnimator == nameAnimator))
        {
            // A running tween is killed first, or it would overwrite the value on its next step.
            animator.tween?.Kill();
            animator.value.Value = stateValue;
        }
    }

    public static void PlayAnima(string nameAnimator, float time, float from, float to, Ease ease, bool isScene)
    {
        // Unlike SetStateValue, this also filters on isScene.
        foreach (var animator in Resources.FindObjectsOfTypeAll<VStateAnimator>().Where(x => x.nameAnimator == nameAnimator && x.isScene == isScene))
        {
            animator.tween?.Kill();
            // The tween writes only the value; the OnEnable subscription moves the transform, so
            // an inactive animator's value changes without any visible motion.
            animator.tween = DOVirtual.Float(from, to, time, x => animator.value.Value = x).SetEase(ease);
        }
    }
}
