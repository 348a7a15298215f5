using UnityEngine;

public class DebugBtn : MonoBehaviour
{

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
