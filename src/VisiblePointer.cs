/*
 * Scene-view marker gizmo: a translucent blue sphere of radius 1 at the object, or a unit cube
 * drawn with the object's transform so that it follows rotation and scale.
 */
using UnityEngine;

public class VisiblePointer : MonoBehaviour {

    public enum ShapeModel { Sphere, Cube };
    public ShapeModel sModel;
    Color markerColor = new Color(0, 0, 1, 0.5f);
    void OnDrawGizmos()
    {
        Gizmos.color = markerColor;

        if (sModel == ShapeModel.Sphere)
        {
            Gizmos.DrawSphere(transform.position, 1);
        }
        else
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawCube(Vector3.zero, Vector3.one);
        }
    }
}
