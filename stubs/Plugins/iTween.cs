// Stand-in for iTween: MoveTo moves the object over the time and then sends oncomplete to its target (the
// moved object when none); ColorTo fades the renderer's colour. A new tween of the same kind replaces the
// one running on that object.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutQuad }

    private bool isColor;
    private bool running;
    private bool isLocal;
    private EaseType easeType;
    private float duration;
    private float startTime;
    private Vector3 fromPosition, toPosition;
    private Color fromColor, toColor;
    private string onComplete;
    private GameObject onCompleteTarget;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = Get(target, false);
        tween.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
        tween.fromPosition = tween.isLocal ? target.transform.localPosition : target.transform.position;
        tween.toPosition = (Vector3)args["position"];
        tween.Begin(args);
    }

    public static void ColorTo(GameObject target, Hashtable args)
    {
        iTween tween = Get(target, true);
        tween.fromColor = target.GetComponent<Renderer>().material.color;
        tween.toColor = (Color)args["color"];
        tween.Begin(args);
    }

    private static iTween Get(GameObject target, bool color)
    {
        foreach (iTween t in target.GetComponents<iTween>())
            if (t.isColor == color) return t;
        iTween tween = target.AddComponent<iTween>();
        tween.isColor = color;
        return tween;
    }

    /// <summary>
    /// Reads only time, easetype, oncomplete and oncompletetarget; real iTween also honours keys
    /// such as delay, speed and oncompleteparams, which are ignored here.
    /// </summary>
    private void Begin(Hashtable args)
    {
        duration = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        easeType = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutQuad;
        onComplete = args["oncomplete"] as string;
        onCompleteTarget = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
        startTime = Time.time;
        running = true;
    }

    private void Update()
    {
        if (!running) return;
        float t = duration <= 0 ? 1 : Mathf.Clamp01((Time.time - startTime) / duration);
        float eased = easeType == EaseType.linear ? t : 1 - (1 - t) * (1 - t);
        if (isColor)
            GetComponent<Renderer>().material.color = Color.Lerp(fromColor, toColor, eased);
        else if (isLocal)
            transform.localPosition = Vector3.Lerp(fromPosition, toPosition, eased);
        else
            transform.position = Vector3.Lerp(fromPosition, toPosition, eased);
        if (t < 1) return;
        // The finished tween's component stays on the object and is reused by Get, while real
        // iTween removes its component when a tween ends.
        running = false;
        if (onComplete != null && onCompleteTarget != null)
            onCompleteTarget.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
    }
}
