using UnityEngine;

public class BookFlipEffect : MonoBehaviour
{
    private Matrix3x3 mat;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
