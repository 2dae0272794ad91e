/*
 * Lays a wire behind a moving object, in the editor too. While isWirin is set, each move of more
 * than tolerna from the last recorded spot appends the current position, raised by
 * offsetFromGround, to the line.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WireLeaver : MonoBehaviour
{
    public bool isWirin;
    public LineRenderer linerend;
    Vector3 lastPos;
    public float tolerna = 0.05f;
    public Vector3 offsetFromGround = new Vector3(0,0.02f,0);

    void Update()
    {
        if (isWirin)
        {
            if (Vector3.Distance(lastPos, transform.position) > tolerna)
            {
                AddWirePoint();
                lastPos = transform.position;
            }
        }
    }

    private void AddWirePoint()
    {
        linerend.positionCount++;
        Vector3 pos = transform.position;
        pos += offsetFromGround;
        linerend.SetPosition(linerend.positionCount-1, pos);
    }
}
