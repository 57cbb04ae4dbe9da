/*
 * Re-centres a row of child objects every frame so that the active ones stay evenly spaced about
 * the row's original midpoint. Start records the children sorted by x, the midpoint of the
 * outermost two and their average gap. Update spreads the active children out from that midpoint,
 * widening the gap by spaceMultiplier for each hidden child.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoLayoutScript : MonoBehaviour
{
    public float spaceMultiplier;
    private List<GameObject> childObjects = new List<GameObject>();
    private float center;
    private float minXSpacing;

    void Start()
    {
        foreach (Transform child in transform)
        {
            if (child.gameObject != gameObject)
            {
                childObjects.Add(child.gameObject);
            }
        }

        childObjects.Sort((GameObject x, GameObject y) =>
        {
            return x.transform.localPosition.x.CompareTo(y.transform.localPosition.x);
        });

        center = (childObjects[0].transform.localPosition.x + childObjects[childObjects.Count - 1].transform.localPosition.x) * 0.5f;

        minXSpacing = childObjects[childObjects.Count - 1].transform.localPosition.x - childObjects[0].transform.localPosition.x;
        if (childObjects.Count > 1)
        {
            minXSpacing /= childObjects.Count - 1;
        }
    }

    void Update()
    {
        int totalActive = 0;
        foreach (GameObject obj in childObjects)
        {
            if (obj.activeSelf)
            {
                ++totalActive;
            }
        }
        int space = totalActive - 1;

        if (totalActive == 0)
            return;

        // Example: children at x 0, 2, 4 and 6 give a center of 3 and a gap of 2. With two active
        // and spaceMultiplier 1, the gap becomes 4, which places them at x 1 and 5.
        float newSpace = minXSpacing + (spaceMultiplier * (childObjects.Count - totalActive));
        float fullSpace = newSpace * space;
        float pos = center - fullSpace * 0.5f;
        foreach (GameObject obj in childObjects)
        {
            if (obj.activeSelf)
            { 
                obj.transform.localPosition = new Vector3(pos, obj.transform.localPosition.y, obj.transform.localPosition.z);
                pos += newSpace;
            }
        }
    }

}
