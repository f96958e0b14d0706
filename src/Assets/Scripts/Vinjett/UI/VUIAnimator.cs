/*
 * Uses DOTween to move a UI Image between preset states of anchored position, scale, color,
 * duration, ease and visibility whenever the integer state changes. Init subscribes Animation to
 * state until the object is disabled. Animation pauses running tweens, starts tweens for each
 * field not marked as unchanged, and hides the object after the first tween ends if the current
 * state is inactive. The static SetState and SetDefault find animators by name among all loaded
 * objects, inactive ones included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/*
Компонент UI анимации
_________________________________________

*/
public class VUIAnimator : MonoBehaviour
{
    public string nameAnimator;

    [Serializable]
    public struct State
    {
        [SerializeField]
        public float time;

        public Vector2 pos;

        public Vector3 scale;

        public Color color;

        public Ease ease;

        public bool active;

        [HideInInspector]
        public Vector3 posWorld;

        public State(float time, Vector2 pos, Vector3 scale, Color color, Ease ease, bool active, Vector3 posWorld)
        {
            this.time = time;
            this.pos = pos;
            this.scale = scale;
            this.color = color;
            this.ease = ease;
            this.active = active;
            this.posWorld = posWorld;
        }
    }

    public List<State> stateList;

    [HideInInspector]
    public IntReactiveProperty state;

    [HideInInspector]
    public Image image;

    [HideInInspector]
    public RectTransform rectTrans;

    public bool isScene = true;

    public Tween posTween;
    public Tween scaleTween;
    public Tween colorTween;
    private void OnEnable()
    {
        Init();
    }
    
    public void Init()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
            rectTrans = image.rectTransform;
            // Forces a notification even if the state is already 0.
            state.SetValueAndForceNotify(0);
        }


        // Subscribing replays the current state, so each enable animates to it.
        state.TakeUntilDisable(gameObject).Subscribe(Animation).AddTo(this);
    }
    
    public static float TIME_DEFAULT = 0.5F;

    public void Animation(int x)
    {
        // An active state turns the object on first, so its tweens are seen.
        if (stateList.Count > x && stateList[x].active)
        {
            gameObject.SetActive(true);
        }

        // Old tweens are paused, not killed, and their references are dropped before new ones
        // start.
        if (posTween != null && posTween.IsPlaying())
        {
            posTween.Pause();
        }
        
        if (scaleTween != null && scaleTween.IsPlaying())
        {
            scaleTween.Pause();
        }
        
        if (colorTween != null && colorTween.IsPlaying())
        {
            colorTween.Pause();
        }

        posTween = scaleTween = colorTween = null;

        // For an index past the end of stateList, ease and time fall back to the defaults, but no
        // tweens start and the object is left as it is.
        var ease = stateList.Count > x ? stateList[x].ease : DOTween.defaultEaseType;
        
        var time = stateList.Count > x ? stateList[x].time : TIME_DEFAULT;

        if (stateList.Count > x)
        {
            // (-1,-1) means keep the position and (-1,-1,-1) means keep the scale. Transparent
            // black, the default Color, means keep the color, so it cannot be a target.
            if (stateList[x].pos != Vector2.one * -1)
            {
                posTween = rectTrans.DOAnchorPos(stateList[x].pos,time).SetEase(ease);
            }
        }

        if (stateList.Count > x)
        {
            if (stateList[x].scale != Vector3.one * -1)
            {
                scaleTween = rectTrans.DOScale(stateList[x].scale,time).SetEase(ease);
            }
        }
        
        if (stateList.Count > x)
        {
            if (stateList[x].color != default(Color))
            {
                colorTween = image.DOColor(stateList[x].color,time).SetEase(ease);
            }
        }

        // Only the first existing tween among position, scale and color gets the callback. It
        // reads state.Value rather than x, so it checks whatever state is current when the tween
        // ends.
        var tween = posTween ?? scaleTween ?? colorTween;
        if (tween != null)
        {
            tween.OnComplete(() =>
            {
                if (!stateList[state.Value].active)
                {
                    if (Application.isPlaying)
                    {
                        gameObject.SetActive(false);
                    }
                }
            });
        }
        else if (stateList.Count > x && !stateList[x].active && Application.isPlaying)
        {
            // When no tween was started, an inactive state hides the object at once. The isPlaying
            // check keeps edit mode from deactivating it.
            gameObject.SetActive(false);
        }
    }
    
    public static void SetState(string nameAnimator, int stateAnimator)
    {
        // Only animators marked isScene are affected. Activating first lets OnEnable subscribe
        // before the new value arrives.
        var lis = Resources.FindObjectsOfTypeAll<VUIAnimator>().Where(x => x.isScene == true).ToList();

        var findList = lis.FindAll(x => x.nameAnimator == nameAnimator);

        foreach (var animator in findList)
        {
            animator.gameObject.SetActive(true);
            animator.state.Value = stateAnimator;
        }
    }
    
    public static void SetDefault(string nameAnim)
    {
        // Snaps to state 0 with no tween, then sets state to 0.
        var lis = Resources.FindObjectsOfTypeAll<VUIAnimator>().Where(x => x.nameAnimator == nameAnim && x.stateList.Count >0).ToList();

        foreach (var animator in lis)
        {
            animator.image = animator.GetComponent<Image>();
            animator.rectTrans = animator.image.rectTransform;
            animator.rectTrans.anchoredPosition = animator.stateList[0].pos;
            animator.rectTrans.localScale = animator.stateList[0].scale;
            animator.image.color = animator.stateList[0].color;
            animator.state.Value = 0;
        }
    }
}
