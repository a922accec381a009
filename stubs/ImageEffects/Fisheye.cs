// Stand-in for Unity's Standard Assets image effect Fisheye (a camera component): nothing is drawn here.
using UnityEngine;

public sealed class Fisheye : MonoBehaviour
{
}
