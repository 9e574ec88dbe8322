/*
 * Draws the cubic Bézier curve from four control points in the editor, with the same formula
 * FlyingSword.turnSword evaluates, plus both tangent handles.
 */
using UnityEngine;

public class Route : MonoBehaviour
{
    public Transform[] controlPoints;
    private Vector2 gizmosPosition; 
    void OnDrawGizmos(){
        for(int i=0; i<=20; i++){
            // With i from 0 to 20, t steps by 0.05 up to about 1, so 21 spheres cover the curve
            // end to end.
            float t = i * 0.05f;
            gizmosPosition = (Mathf.Pow(1-t, 3) *  controlPoints[0].position + 
                         3 * Mathf.Pow(1-t, 2) * t * controlPoints[1].position +
                         3 * (1-t) * Mathf.Pow(t, 2) * controlPoints[2].position +
                              Mathf.Pow(t, 3) * controlPoints[3].position);
            Gizmos.DrawSphere(gizmosPosition, 0.25f);
        }
        Gizmos.DrawLine(new Vector2(controlPoints[0].position.x, controlPoints[0].position.y), new Vector2(controlPoints[1].position.x, controlPoints[1].position.y));
        Gizmos.DrawLine(new Vector2(controlPoints[2].position.x, controlPoints[2].position.y), new Vector2(controlPoints[3].position.x, controlPoints[3].position.y));
    }
}
