/*
 * Logs every collision, trigger and lifecycle callback of this object and records, per event
 * message, the last collider seen. All callbacks go through Log, which writes the console line
 * only when doLog is set but updates lastHitColliders regardless.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using VelriTo;
public class DebugLogPhysicsEvents : MonoBehaviour
{
    public string prefix;

    [System.Serializable]
    public class HitCollider
    {
        public string key;
        public Collider col;
    }
    public bool doLog = true;
    public bool returnIfColTargetHasThisComponent = true;
    public List<HitCollider> lastHitColliders = new List<HitCollider>();
    void OnCollisionEnter(Collision collision)
    {
        Log(" collision enter impulse:" +  collision.impulse, collision.collider);
    }
    void OnCollisionExit(Collision collision)
    {
        Log(" collision exit", collision.collider);
    }
    void OnCollisionStay(Collision collision)
    {
        Log(" collision stay", collision.collider);
    }

    void OnTriggerEnter(Collider col)
    {
        Log(" trigger enter", col);
    }

    void OnTriggerExit(Collider col)
    {
        Log(" trigger exit", col);
    }

    void OnTriggerStay(Collider col)
    {
        Log(" trigger stay", col);
    }
    private void OnEnable()
    {
        Log(" OnEnable", null);
    }
    private void OnDisable()
    {
        Log(" OnDisable", null);
    }
    private void OnDestroy()
    {
        Log(" OnDestroy", null);
    }
    private void Log(string str, Collider col)
    {
        if (doLog)
        {
            Debug.Log(string.Format("DebugLogPhysicsEvents {0} {1}{2} {3}", prefix, col.NullSafeToString(), str, gameObject.name), gameObject);
        }
        // Lifecycle events pass null, so they are never recorded.
        if (col != null)
        {
            // Entries are added only when none has the key, so each key occurs once and
            // SingleOrDefault never meets duplicates. The enter message embeds the impulse, so
            // each distinct impulse value adds a new entry instead of updating one.
            HitCollider hitCollider = lastHitColliders.SingleOrDefault(x => x.key == str);
            if (hitCollider == null)
            {
                lastHitColliders.Add(new HitCollider() { key = str, col = col });
            }
            else
            {
                hitCollider.col = col;
            }
        }
    }
}
