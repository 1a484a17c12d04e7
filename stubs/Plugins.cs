// Stand-ins for the plug-ins and the service the game uses, which cannot be had here: 2D Toolkit
// (tk2dUIItem, tk2dSprite), iTween (iTweenEvent), GAF (GAFMovieClip) and the ad service
// (Advertisement). Only what the game's scripts call, and what the host needs to drive them.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Stand-in for 2D Toolkit's UI item.
/// </summary>
public class tk2dUIItem : MonoBehaviour
{
    public event Action OnClick;

    /// <summary>
    /// A click as the UI camera's ray makes it: only an active item whose collider, if it has one,
    /// is enabled receives it. Returns whether it did.
    /// </summary>
    public bool Click()
    {
        var box = GetComponent<BoxCollider>();
        if (!gameObject.activeInHierarchy || (box != null && !box.enabled)) return false;
        OnClick?.Invoke();
        return true;
    }
}

/// <summary>
/// Stand-in for 2D Toolkit's sprite: it remembers the name of the sprite it shows.
/// </summary>
public class tk2dSprite : MonoBehaviour
{
    public string spriteName;

    public void SetSprite(string name) => spriteName = name;
}

/// <summary>
/// Stand-in for iTween's event: a tween of some length in real time, whatever the timeScale, that
/// sends its on-complete method to its target when it ends.
/// </summary>
public class iTweenEvent : MonoBehaviour
{
    public string tweenName;
    public float time = .4f;
    public GameObject onCompleteTarget;
    public string onComplete;
    private float left = -1;

    public static iTweenEvent GetEvent(GameObject obj, string name) => obj.components.OfType<iTweenEvent>().FirstOrDefault(e => e.tweenName == name);

    public void Play() => left = time;

    private void Update()
    {
        if (left < 0 || (left -= Time.unscaledDeltaTime) > 0) return;
        left = -1;
        onCompleteTarget?.SendMessage(onComplete);
    }
}

namespace GAFInternal.Core
{
    /// <summary>
    /// Stand-in for GAF's movie clip interface.
    /// </summary>
    public interface IGAFMovieClip
    {
    }
}

namespace GAF.Core
{
    /// <summary>
    /// Stand-in for GAF's movie clip: it plays once for its duration in game time, then raises
    /// on_stop_play.
    /// </summary>
    public class GAFMovieClip : MonoBehaviour, GAFInternal.Core.IGAFMovieClip
    {
        public float duration = .5f;
        private float played;

        public event Action<GAFInternal.Core.IGAFMovieClip> on_stop_play;

        private void Update()
        {
            if (played < duration && (played += Time.deltaTime) >= duration) on_stop_play?.Invoke(this);
        }
    }
}

namespace UnityEngine.Advertisements
{
    /// <summary>
    /// Stand-in for the ad service: it shows nothing and counts the ads it was asked to show.
    /// </summary>
    public static class Advertisement
    {
        public static int shown;

        public static void Show() => shown++;
    }
}
