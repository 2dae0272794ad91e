/*
 * Steps a stored coroutine one MoveNext per SpecialUpdate call and removes only this component
 * once the job is null or finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VelriTo;
[ExecuteInEditMode]
public class EditorJobRunner : MonoBehaviour
{
    [DrawnNonSerialized] public IEnumerator job;

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    void SpecialUpdate()
    {
        if (job == null)
        {
            DestroyImmediate(this);
        }
        else if (!job.MoveNext())
        {
            DestroyImmediate(this);
        }
    }
}
