/*
 * Moves this object along a series of DOTween paths, one after another, and passes its screen
 * position to DrawMask every frame. Start saves the home position and calls PlayTween. PlayTween
 * then calls itself through each path's OnComplete, advancing nTween each time, and sends the
 * object home once every path has run.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.SocialPlatforms;

public class PointPath : MonoBehaviour
{
    public DrawMask drawMask;
    public DOTweenPath[] tween;
    private int nTween = 0;
    static public PointPath instance;

    private Vector3 oldPos;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        oldPos = transform.position;
        PlayTween();
    }

    private float delaytime = 2f;

    /// <summary>
    /// Play tween
    /// </summary>
    private void PlayTween()
    {
        // EndMove runs at the start of every segment, including the first, before StartMove fires
        // for the new path.
        DrawMask.instance.EndMove();
        if (nTween >= tween.Length)
        {
            transform.DOMove(oldPos, 2);
            return;
        }

        // The first path waits 2 seconds while the object glides to that path's origin. Later
        // paths wait only 0.8 seconds, because delaytime is lowered after the first call.
        transform.DOMove(tween[nTween].transform.position, delaytime);
        Vector3[] vector3s = new Vector3[tween[nTween].wps.Count];
        for (int i = 0; i < tween[nTween].wps.Count; i++)
        {
            vector3s[i] = tween[nTween].wps[i];
        }
        TweenerCore<Vector3, DG.Tweening.Plugins.Core.PathCore.Path, PathOptions> flow = transform.DOLocalPath(vector3s, tween[nTween].duration, tween[nTween].pathType, DG.Tweening.PathMode.Full3D, 10).SetEase(Ease.Linear).SetDelay(delaytime);
        delaytime = 0.8f;

        flow.Play();
        flow.OnStart(DrawMask.instance.StartMove);
        flow.OnUpdate(DrawMask.instance.InMove);
        flow.OnComplete(PlayTween);
         
        nTween++;
    }

    // Update is called once per frame
    void Update()
    {
        // Uses Camera.main to convert the world position into screen coordinates for DrawMask
        // every frame.
        drawMask.pathPos = Camera.main.WorldToScreenPoint(transform.position);
    }

    private void OnDestroy()
    {
        // Stops this object's running tweens so the PlayTween chain does not continue after
        // destruction.
        transform.DOPause();
        DrawMask.instance.DestroyList();
    }
}
