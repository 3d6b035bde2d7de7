// Stand-in for the Unity engine's UI, event system and the DOTween animation component
// (UnityEngine.UI, UnityEngine.EventSystems, DG.Tweening), with the members the game's scripts
// call. Nothing is drawn: texts, images and buttons only keep their state.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        internal override void Cloned()
        {
            base.Cloned();
            onClick = new ButtonClickedEvent();
        }

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call)
            {
                listeners.Add(call);
            }

            /// <summary>A listener that throws is logged and the others still run.</summary>
            public void Invoke()
            {
                foreach (Action call in listeners.ToArray())
                {
                    try
                    {
                        call();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>There is no screen to hit, so current stays null.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
        }
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}

namespace DG.Tweening
{
    /// <summary>Plays for duration seconds of game time, then raises onComplete.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1f;
        public Action onComplete;
        float elapsed;
        bool playing;

        public void DORewind()
        {
            elapsed = 0;
            playing = false;
        }

        public void DOPlayForward()
        {
            playing = true;
        }

        void Update()
        {
            if (!playing) return;
            elapsed += Time.deltaTime;
            if (elapsed < duration) return;
            playing = false;
            onComplete?.Invoke();
        }
    }
}
