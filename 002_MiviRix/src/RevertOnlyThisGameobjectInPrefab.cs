/*
 * Component whose one method, DoIt, immediately destroys this component instance.
 */
using VelriTo;
using UnityEngine;


    public class RevertOnlyThisGameobjectInPrefab : MonoBehaviour
    {
        [InspectorButton]
        public void DoIt()
        {
            DestroyImmediate(this);
        }
    }
