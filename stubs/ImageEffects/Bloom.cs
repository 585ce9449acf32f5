// Stand-in for the standard Bloom image effect; nothing is rendered, so it does nothing.
using UnityEngine;

public class Bloom : MonoBehaviour
{
}
