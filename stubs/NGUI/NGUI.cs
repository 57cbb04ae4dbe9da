// Stand-in for the NGUI interface kit's label and panel (UILabel, UIPanel): they hold what they
// would draw.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1;
}
