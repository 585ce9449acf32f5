/*
 * At start, turns the standard Bloom off and enables MobileBloom only on devices with more than
 * two processor cores. Either reference may be left unset.
 */
using UnityEngine;

public class BloomManager : MonoBehaviour {
	

    public Bloom _Bloom;
    public MobileBloom _MobileBloom;
 
    void Start()
    {
        if (null!= _Bloom)
        {
            _Bloom.enabled = false;
        }
        if (null != _MobileBloom)
        {
            if (SystemInfo.processorCount > 2)
            {
                _MobileBloom.enabled = true;
            }
            else
            {
                _MobileBloom.enabled = false;
            }
        }
    }
}
