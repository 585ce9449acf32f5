// Stand-in for the MobileBloom image effect; nothing is rendered, so it does nothing.
using UnityEngine;

public class MobileBloom : MonoBehaviour
{
}
