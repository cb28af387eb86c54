/*
 * Base for pop-up windows. While a window is enabled the main camera's blur is raised, and
 * disabling clears it. Open and Close go through the overridable OpenRendering and CloseRendering.
 * The base close plays its sound and calls EndClose at once, which destroys the object and raises
 * OnWindowCloseEvent. Window<T> adds Open(obj), which fills the content before the opening
 * animation.
 */
using DG.Tweening;
using UnityEngine;

public class Window : MonoBehaviour {
    public delegate void VoidDelegate();

    public AudioClip OpenAudio;
    public AudioClip CloseAudio;

    /// <summary>
    /// Static, so a subscriber hears the close of every window, whichever window it is.
    /// </summary>
    public static event VoidDelegate OnWindowCloseEvent;

    #region Unity CallBack
    protected virtual void OnEnable() {
        if (Camera.main != null) {
            var blur = Camera.main.GetComponent<BlurCamera>();
            if(blur != null) {
                blur.SetBlur(true);
                blur.DOInteration(7, 0.2f);
            }
        }
    }

    protected virtual void OnDisable() {
        if (Camera.main != null) {
            var blur = Camera.main.GetComponent<BlurCamera>();
            if (blur != null) {
                blur.SetBlur(false);
                blur.SetInteration(0);
            }
        }
    }
    #endregion

    public virtual void EndClose() {
        Destroy(gameObject);
        InvokeCloseEvent();
    }

    public void Open() { OpenRendering(); }
    public void Close() { CloseRendering(); }

    protected void InvokeCloseEvent() {
        if (OnWindowCloseEvent != null) {
            OnWindowCloseEvent();
        }
    }

    protected virtual void OpenRendering() {
        if (OpenAudio != null) {
            Effect.Instance.CreateAudio(OpenAudio, transform.position);
        }
        // Opening needs a child named "Window", which gets a short shake.
        transform.Find("Window").DOShakeScale(0.175f, 0.05f, 10, 90);
    }
    protected virtual void CloseRendering() {
        if (CloseAudio != null) {
            Effect.Instance.CreateAudio(CloseAudio, transform.position);
        }
        EndClose();
    }
}

public abstract class Window<T> : Window {
    public void Open(T obj) {
        SetContent(obj);
        OpenRendering();
    }

    protected abstract void SetContent(T obj);
}
