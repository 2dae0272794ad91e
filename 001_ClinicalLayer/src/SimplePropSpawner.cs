/*
 * A context-menu action that creates a new spheresparent child on each use and fills it with
 * spawnCount copies of prop. The copies are spaced paddingBetween apart along local z, get a
 * random x from minX to maxX outside the central band narrower than middleWidth, and get a random
 * uniform scale.
 */
using UnityEngine;
using ClinicalLayer;
public class SimplePropSpawner : MonoBehaviour {
    public GameObject prop;
    Transform parent;
    public int spawnCount;
    public float paddingBetween;
    public float minX, maxX;
    public float scaleMin, scaleMax;
    public float middleWidth;
    [ContextMenu("Spawn props")]
    void SpawnProps()
    {
        parent = new GameObject("spheresparent").transform;
        parent.parent = transform;
        for (int i = 0; i < spawnCount; i++)
        {
            var item = Instantiate(prop);
            item.transform.parent = parent;
            Vector3 pos = new Vector3();
            pos.y = 0;
            pos.z = i * paddingBetween;
            // Redraws x until it is at least middleWidth from zero; for example, with a range of
            // -5 to 5 and a width of 1, any x between -1 and 1 is rejected. The range must contain
            // such values for the loop to end.
            do { pos.x = Random.Range(minX, maxX); } while (Mathf.Abs(pos.x) < middleWidth);
            item.transform.localScale = Vector3.one * Random.Range(scaleMin, scaleMax);

            item.transform.localPosition = pos;
        }
    }
}
