// Stand-in for iTween (Bob Berkebile): Hash and ValueTo, a value moved from "from" to "to" over "time" seconds (iTween's
// default easeOutExpo) on the target's frames, sent each frame to the target's "onupdate" method.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    float from, to, time, elapsed;
    string onUpdate;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        var t = target.AddComponent<iTween>();
        t.from = Convert.ToSingle(args["from"]);
        t.to = Convert.ToSingle(args["to"]);
        t.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        t.onUpdate = args["onupdate"] as string;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float k = time <= 0f ? 1f : Math.Min(1f, elapsed / time);
        float eased = k >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * k);
        if (!string.IsNullOrEmpty(onUpdate)) gameObject.SendMessage(onUpdate, from + (to - from) * eased);
        if (k >= 1f) Destroy(this);
    }
}
