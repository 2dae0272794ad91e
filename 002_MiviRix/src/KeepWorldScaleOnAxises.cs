/*
 * Restores the world scale this object had when Get was pressed, on the axes ticked in locks, by
 * rescaling its local scale. Get caches lossyScale. Apply divides the cached value by the current
 * one on each axis and multiplies localScale by that ratio, leaving unlocked axes at 1.
 */
using UnityEngine;
using VelriTo;
using System;

public class KeepWorldScaleOnAxises : MonoBehaviour, IOnInspectorGUI
{
    public Vector3 cachedLossyScale;
    [Serializable]
    public class Locks
    {
        [InspectorDataCell(0, true)]
        public bool X;
        [InspectorDataCell(0, true)]
        public bool Y;
        [InspectorDataCell(0, true)]
        public bool Z;
        [SerializeField, HideInInspector]
        float editorHeight;
    }
    public bool setLocPosToZero = true;
    public Vector3 lossyScale;
    public bool applyOnStart;
    [InspectorDataSheet(typeof(Locks))]
    public Locks locks;
    private void Start()
    {
        if (applyOnStart)
            Apply();
    }
    [InspectorButton]
    void Apply()
    {
        // Example: a cached x of 2 and a current lossy x of 4 give 0.5, which halves local x so
        // that world x returns to 2.
        Vector3 mul = new Vector3(cachedLossyScale.x / transform.lossyScale.x
                                  , cachedLossyScale.y / transform.lossyScale.y
                                  , cachedLossyScale.z / transform.lossyScale.z);
        mul.x = locks.X ? mul.x : 1;
        mul.y = locks.Y ? mul.y : 1;
        mul.z = locks.Z ? mul.z : 1;
        transform.localScale = transform.localScale.MultiplyAxises(mul);

        transform.localPosition = setLocPosToZero ? Vector3.zero : transform.localPosition;
    }
    [InspectorButton]
    void Get()
    {
        cachedLossyScale = transform.lossyScale;
    }

    public void OnInspectorGUI()
    {
        lossyScale = transform.lossyScale;
    }
}
