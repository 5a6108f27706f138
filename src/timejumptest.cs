using UnityEngine;
using UnityEngine.Playables;

public class timejumptest : MonoBehaviour
{
    
    // Start is called before the first frame update
    void Start()
    {
            
    }

    // Update is called once per frame
    void Update()
    {
        // This runs on every Update, so the named method is invoked every frame.
        SystemDefine.ExecuteMethod("btnOnClick");
           
    }
}
