/*
 * Start builds a DecimalX from a string, serializes it with JsonWrapper, deserializes it back and
 * logs both forms.
 */
using UnityEngine;
using IntXLib;

public class Test : MonoBehaviour
{
 

    // Use this for initialization
    void Start()
    {
        string s = "1234.000000999";
        DecimalX x = new DecimalX(s); 

        string target = JsonWrapper.Serialize(x);
        Debug.Log(target);

        DecimalX des = JsonWrapper.Deserialize<DecimalX>(target);
        Debug.Log(des);
    }
}
